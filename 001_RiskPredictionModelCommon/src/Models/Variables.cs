/*
 * Holds one person's model inputs and turns them into category codes. Each nullable input gives a
 * null code when it is not provided, and BMI needs both height and weight.
 */
using System;

namespace RiskPredictionModel.Common.Models
{
	public class Variables
	{
		/// <summary>
		/// Projection length in years
		/// </summary>
		public int Period => 3;


		/// <summary>
		/// Age in years
		/// </summary>
		public double Age { get; set; }



		/// <summary>
		/// Five-year bands from age 25: 25 up to 30 is 1, each later band adds one, 75 and over is
		/// 11, and under 25 is 0. Example: 47.5 gives 5.
		/// </summary>
		public int AgeP
		{
			get
			{
				var p = 0;

				if (Age >= 25 && Age < 30)
				{
					p = 1;

				}
				else if (Age >= 30 && Age < 35)
				{
					p = 2;
				}
				else if (Age >= 35 && Age < 40)
				{
					p = 3;
				}
				else if (Age >= 40 && Age < 45)
				{
					p = 4;
				}
				else if (Age >= 45 && Age < 50)
				{
					p = 5;
				}
				else if (Age >= 50 && Age < 55)
				{
					p = 6;
				}
				else if (Age >= 55 && Age < 60)
				{
					p = 7;
				}
				else if (Age >= 60 && Age < 65)
				{
					p = 8;
				}
				else if (Age >= 65 && Age < 70)
				{
					p = 9;
				}
				else if (Age >= 70 && Age < 75)
				{
					p = 10;
				}
				else if (Age >= 75)
				{
					p = 11;
				}

				return p;

			}
		}

		public int ProjectionAge { get; set; }

		/// <summary>
		/// Age at first menstrual period
		/// </summary>
		public double? Menarche { get; set; }

		/// <summary>
		/// Earlier menarche gives a higher code, from 6 for 8 up to 12 down to 1 for 16 up to 17;
		/// values outside 8 to 17 give 0. Example: 12.5 gives 5.
		/// </summary>
		public int? MenarcheP
		{
			get
			{
				var p = 0;

				if (Menarche == null)
				{
					return null;
				}

				if (Menarche >= 8 && Menarche < 12)
				{
					p = 6;
				}
				else if (Menarche >= 12 && Menarche < 13)
				{
					p = 5;
				}
				else if (Menarche >= 13 && Menarche < 14)
				{
					p = 4;
				}
				else if (Menarche >= 14 && Menarche < 15)
				{
					p = 3;
				}
				else if (Menarche >= 15 && Menarche < 16)
				{
					p = 2;
				}
				else if (Menarche >= 16 && Menarche < 17)
				{
					p = 1;
				}

				return p;
			}
		}

		/// <summary>
		/// Benign breast disease
		/// </summary>
		public int? BBD { get; set; }

		/// <summary>
		/// Relative(s) with breast cancer
		/// </summary>
		public int? FH_BC { get; set; }

		/// <summary>
		/// Alcohol drinking
		/// </summary>
		public int? Alcohol { get; set; }

		/// <summary>
		/// ever given Birth? 
		/// </summary>
		public int? Birth => BirthNumber != null ? (BirthNumber == 0 ? 0 : 1) : BirthNumber;

		/// <summary>
		/// Number of births
		/// </summary>
		public int? BirthNumber { get; set; }

		/// <summary>
		/// Births are capped at 14, and a null count stays null.
		/// </summary>
		public int? BirthNumberP
		{
			get
			{
				if (BirthNumber.HasValue)
				{
					if (BirthNumber <= 14)
					{
						return BirthNumber;
					}

					return 14;
				}

				return null;
			}
		}

		/// <summary>
		/// Months breastfeeding per infant 
		/// </summary>
		public double? Breastfeed { get; set; }

		public double? BreastfeedP
		{
			get
			{
				// A given breastfeeding value is capped at 300 and used as it is. Only when it is
				// null is a value taken from the table by number of births, where counts above 14
				// or below 0 fall to the default, which matches 13 and 14. With neither input the
				// result is null.
				var p = Breastfeed > 300 ? 300 : Breastfeed;

				if (p != null)
				{
					return p;
				}

				if (!BirthNumber.HasValue)
				{
					return null;
				}

				switch (BirthNumber)
				{
					case 0:
					{
						p = 0;
						break;
					}
					case 1:
					{
						p = 12.6985646;
						break;
					}
					case 2:
					{
						p = 28.2873134;
						break;
					}
					case 3:
					{
						p = 44.4624233;
						break;
					}
					case 4:
					{
						p = 59.2506361;
						break;
					}
					case 5:
					{
						p = 76.5261538;
						break;
					}
					case 6:
					{
						p = 100.740291;
						break;
					}
					case 7:
					{
						p = 119.91129;
						break;
					}
					case 8:
					{
						p = 132.218182;
						break;
					}
					case 9:
					{
						p = 146.551724;
						break;
					}
					case 10:
					{
						p = 195.52;
						break;
					}
					case 11:
					{
						p = 206;
						break;
					}
					case 12:
					{
						p = 258;
						break;
					}
					case 13:
					{
						p = 220.666667;
						break;
					}
					case 14:
					{
						p = 220.666667;
						break;
					}
					default:
					{
						p = 220.666667;
						break;
					}
				}

				return p;
			}
		}

		/// <summary>
		/// Height (in cm)
		/// </summary>
		public double? Height { get; set; }

		/// <summary>
		/// Height minus 160 cm, or 0 when there is no height. Example: 172 gives 12.
		/// </summary>
		public double Height_New => Height - 160 ?? 0;

		/// <summary>
		/// Weight (in kg)
		/// </summary>
		public double? Weight { get; set; }

		public double? BMI
		{
			get
			{
				double? val = null;

				if (Weight.HasValue)
				{
					if (Height.HasValue)
					{
						// Weight in kg divided by the square of height in metres. Example: 60 kg
						// at 165 cm gives 60 / 2.7225 ≈ 22.04.
						val = Weight.Value / Math.Pow(Height.Value / 100, 2);
					}
				}

				return val;
			}
		}

		public int? BMIP
		{
			get
			{

				var p = 0;

				if (BMI == null)
				{
					return null;
				}

				// Normal weight, 18.5 up to 25, keeps code 0, while under 18.5 is 1, 25 up to 30
				// is 2, and 30 or more is 3; so a BMI of 22.04 gives 0.
				if (BMI < 18.5)
				{
					p = 1;
				}
				else if (BMI >= 25 && BMI < 30)
				{
					p = 2;
				}
				else if (BMI >= 30)
				{
					p = 3;
				}

				return p;

			}
		}

		public int? MissingBmi { get; set; }

		public string BetaDateSetName { get; set; }
	}
}
