/*
 * Entity mapped to the RiskRate table, holding a risk value for an age within a named rate type;
 * it is queried by type with case ignored.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RiskPredictionModel.Common.Models
{
	[Table("RiskRate")]
	public class RiskRate
	{
		/// <summary>
		/// Id of DB row
		/// </summary>
		[Key]
		public int Key { get; set; }
		
		public string RiskRateType { get; set; }

		public int Age { get; set; }
		
		public double Risk { get; set; }
	}
}
