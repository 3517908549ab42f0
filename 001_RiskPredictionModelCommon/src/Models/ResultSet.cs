/*
 * Holds the inputs and per-age results of one calculation and picks headline risks by position
 * after sorting by age: the five-year figures take the fifth item, the ten-year figures the tenth,
 * and the lifetime figures the oldest. Example: items for ages 40 to 49 give ages 44, 49 and 49.
 * Too few items, or a null list, make the lookup throw, and the property then returns 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RiskPredictionModel.Common.Models
{
	public class ResultSet
	{

		public Variables Variables { get; set; }

		/// <summary>
		/// Starts as an empty list rather than null.
		/// </summary>
		public List<RiskResultItem> ResultItems { get; set; } = new List<RiskResultItem>();

		public double FiveYearAbsoluteRisk
		{
			get
			{
				try
				{
					return ResultItems
						.OrderBy(x => x.Age)
						.Skip(4)
						.First().ImputedRisk;
				}
				catch (Exception)
				{
					return 0;
				}
			}
		}

		public double FiveYearCumlitiveRisk
		{
			get
			{

				try
				{

					return ResultItems
						.OrderBy(x => x.Age)
						.Skip(4)
						.First().AgeCumlitiveRisk;
				}
				catch (Exception)
				{
					return 0;
				}
			}
		}

		public double TenYearAbsoluteRisk
		{
			get
			{
				try
				{
					return ResultItems
						.OrderBy(x => x.Age)
						.Skip(9)
						.First().ImputedRisk;
				}
				catch (Exception)
				{
					return 0;
				}
			}
		}

		public double TenYearCumlitiveRisk
		{
			get
			{
				try
				{
					return ResultItems
						.OrderBy(x => x.Age)
						.Skip(9)
						.First().AgeCumlitiveRisk;
				}
				catch (Exception)
				{
					return 0;
				}
			}
		}



		public double LifetimeAbsoluteRisk
		{
			get
			{
				try
				{
					return ResultItems
						.OrderByDescending(x => x.Age)
						.First().ImputedRisk;
				}
				catch (Exception)
				{
					return 0;
				}
			}
		}


		public double LifetimeCumlitiveRisk
		{
			get
			{
				try
				{
					return ResultItems
						.OrderByDescending(x => x.Age)
						.First().AgeCumlitiveRisk;
				}
				catch (Exception)
				{
					return 0;
				}
			}
		}
	}
}
