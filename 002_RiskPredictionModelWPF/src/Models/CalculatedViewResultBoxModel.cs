using RiskPredictionModel.WPF.ViewModels;
using System.Linq;

namespace RiskPredictionModel.WPF.Models
{
    /// <summary>
    /// The Model that is returned by the CalculationViewModel and bound to the ResultsGridBox in the CalculationView
    /// </summary>
    public class CalculatedViewResultBoxModel
    {
        /// <summary>
        /// The Age of the Model, loops from 20 - 79
        /// </summary>
        public int Age { get; set; }

        /// <summary>
        /// The Calculated Risk based on the entered fields on the main form. In percent format, actual value * 100
        /// </summary>
        public double CalculatedRisk { get; set; }

        /// <summary>
        /// The Average risk calculated, In Percent format, actual value * 100
        /// </summary>
        public double AverageRisk { get; set; }
    }
}
