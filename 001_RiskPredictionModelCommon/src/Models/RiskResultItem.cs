/*
 * Holds the figures for one age step of a risk projection; the Calculated properties return
 * AgeRisk and ImputedRisk multiplied by 100, as percentages.
 */
namespace RiskPredictionModel.Common.Models
{
	public class RiskResultItem
	{
		public int Age { get; set; }

		public double AgeRisk { get; set; }

		public double CalculatedAgeRisk { get => AgeRisk * 100; }

		public double PiValue { get; set; }

		public double AgeCumlitiveRisk { get; set; }

		public double RR { get; set; }

		public double RRS1 { get; set; }

		public double RRS2 { get; set; }

		public double LP1 { get; set; }

		public double ImputedRisk { get; set; }

		public double CalculatedImputedRisk { get => ImputedRisk * 100; }

	}
}
