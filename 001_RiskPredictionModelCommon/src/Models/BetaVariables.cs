/*
 * Maps one named set of beta coefficients to a row of the BetaData table. CalculateRisk loads a
 * set by BetaSetName ("Default", "Average" or the caller's choice) and multiplies each answer by
 * its coefficient. Period, age-group, menarche and BMI coefficients come in numbered columns that
 * are picked by category, while the other coefficients scale the answer directly.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RiskPredictionModel.Common.Models
{
    [Table("BetaData")]
    public class BetaVariables
    {
        [Key]
        public int Key { get; set; }
        public string BetaSetName { get; set; }
        public double Period1 { get; set; }
        public double Period2 { get; set; }
        /// <summary>
        /// Age_G1 to Age_G11 match age groups 1 to 11 in GetAgeLogValue.
        /// </summary>
        public double Age_G1 { get; set; }
        public double Age_G2 { get; set; }
        public double Age_G3 { get; set; }
        public double Age_G4 { get; set; }
        public double Age_G5 { get; set; }
        public double Age_G6 { get; set; }
        public double Age_G7 { get; set; }
        public double Age_G8 { get; set; }
        public double Age_G9 { get; set; }
        public double Age_G10 { get; set; }
        public double Age_G11 { get; set; }
        public double IsBirth { get; set; }
        public double BirthNumber { get; set; }
        public double BBD { get; set; }
        public double FH_BC { get; set; }
        public double Menarche1 { get; set; }
        public double Menarche2 { get; set; }
        public double Menarche3 { get; set; }
        public double Menarche4 { get; set; }
        public double Menarche5 { get; set; }
        public double Menarche6 { get; set; }
        public double Breastfeed { get; set; }
        public double Height { get; set; }
        public double BMI1 { get; set; }
        public double BMI2 { get; set; }
        public double BMI3 { get; set; }
        public double Alcohol { get; set; }
        /// <summary>
        /// Added only in GetLp1Value; GetLp2Value leaves it out.
        /// </summary>
        public double Intercept { get; set; }
    }
}
