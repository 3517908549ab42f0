/*
 * Maps rows of the MissingData table, each holding replacement answers for one pattern of missing
 * inputs. CalculateRisk fetches the rows for the pattern code from HasMissingData. It fills each
 * null answer from the matching field and weights that run's risk by Combine, treating null as 1.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RiskPredictionModel.Common.Models
{
    [Table("MissingData")]
    public class MissingData
    {
        public MissingData()
        {
        }

        public MissingData(int type)
        {
            Type = type;
        }

        /// <summary>
        /// Copies every value field except Key, so the copy keeps the default Key of 0.
        /// </summary>
        public MissingData(MissingData missingData)
        {
            Type = missingData.Type;
            BirthNumberI = missingData.BirthNumberI;
            BirthNumberP = missingData.BirthNumberP;
            BreastfeedP = missingData.BreastfeedP;
            Combine = missingData.Combine;
            BirthI = missingData.BirthI;
            BirthP = missingData.BirthP;
            AlcoholI = missingData.AlcoholI;
            AlcoholP = missingData.AlcoholP;
            FHBCI = missingData.FHBCI;
            FHBCP = missingData.FHBCP;
            BBDI = missingData.BBDI;
            BBDP = missingData.BBDP;
            BMII = missingData.BMII;
            BMIP = missingData.BMIP;
            MenarcheI = missingData.MenarcheI;
            MenarcheP = missingData.MenarcheP;
        }

        [Key]
        public int Key { get; set; }

        public int? Type { get; set; }

        /// <summary>
        /// CalculateRisk reads AlcoholI, BBDI, BirthNumberI, BreastfeedP, FHBCI, MenarcheP and BMII
        /// from this class; the other answer fields are not read there.
        /// </summary>
        public int? BirthNumberI { get; set; }

        public double? BirthNumberP { get; set; }

        public double? BreastfeedP { get; set; }

        /// <summary>
        /// Weight applied to this row's AgeRisk when building ImputedRisk; null means 1.
        /// </summary>
        public double? Combine { get; set; }

        public int? BirthI { get; set; }

        public double? BirthP { get; set; }

        public int? AlcoholI { get; set; }

        public double? AlcoholP { get; set; }

        public int? FHBCI { get; set; }

        public double? FHBCP { get; set; }

        public int? BBDI { get; set; }

        public double? BBDP { get; set; }

        public int? BMII { get; set; }

        public double? BMIP { get; set; }

        public int? MenarcheI { get; set; }

        public double? MenarcheP { get; set; }
    }
}
