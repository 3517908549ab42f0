/*
 * Builds and seeds the model's SQLite database on first run, then fills the tables that describe
 * each pattern of missing inputs. CreateDatabaseIfMissing runs the embedded schema script and
 * loads the three seed sections through one shared Repository. It then calls
 * RefreshMissingDataLookup and RefreshMissingData in that order, because the second reads the
 * lookup rows the first writes. RefreshMissingData turns each missing pattern into every
 * combination of dataset levels of its missing variables, through CombineMissingData and
 * LoadMissingData, and stores each row with its joint probability.
 */
using RiskPredictionModel.Common.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace RiskPredictionModel.Common.Data
{
	public class DataService : IDisposable
	{

		/// <summary>
		/// Created from the configured connection string, used by every method here and disposed
		/// along with the service.
		/// </summary>
		private readonly Repository _repo = new Repository();

		/// <summary>
		/// Creates the database of the "RiskPredictionModel" connection string when its file does
		/// not exist yet: the tables from Schema.sql, the rows of Seed.xml, then the missing-data
		/// lookup and rows.
		/// </summary>
		public void CreateDatabaseIfMissing()
		{
			var connectionString = ConfigurationManager.ConnectionStrings["RiskPredictionModel"].ConnectionString;

			// The check runs before any connection is opened, so an existing file, even an empty
			// one, is left untouched.
			if (File.Exists(new SQLiteConnectionStringBuilder(connectionString).DataSource))
			{
				return;
			}

			var assembly = typeof(DataService).Assembly;

			using (var connection = new SQLiteConnection(connectionString))
			using (var schema = new StreamReader(assembly.GetManifestResourceStream("RiskPredictionModel.Common.Data.Schema.sql")))
			using (var command = new SQLiteCommand(schema.ReadToEnd(), connection))
			{
				connection.Open();
				command.ExecuteNonQuery();
			}

			var seed = XDocument.Load(assembly.GetManifestResourceStream("RiskPredictionModel.Common.Data.Seed.xml"));

			foreach (var beta in ReadSeedRows<BetaVariables>(seed))
			{
				_repo.InsertOrUpdateBeta(beta);
			}

			foreach (var riskRate in ReadSeedRows<RiskRate>(seed))
			{
				_repo.InsertRiskRate(riskRate);
			}

			foreach (var dataSetItem in ReadSeedRows<DataSetItem>(seed))
			{
				_repo.InsertDataSetItem(dataSetItem);
			}

			RefreshMissingDataLookup();
			RefreshMissingData();
		}

		private static T[] ReadSeedRows<T>(XDocument seed)
		{
			// XmlSerializer's default root for an array of T is ArrayOf plus the type name, such
			// as ArrayOfRiskRate, so each seed section must carry that name; a missing section
			// makes Element return null and the call throw.
			return (T[])new XmlSerializer(typeof(T[])).Deserialize(seed.Root.Element("ArrayOf" + typeof(T).Name).CreateReader());
		}

		/// <summary>
		/// Update the database to reflect different combinations of missing data
		/// </summary>
		public void RefreshMissingDataLookup()
		{
			// Correct mapping for variables (because of BMI)
			var varNames = new List<MissingDataLookup>
			{
				new MissingDataLookup { Id = 1, Var = "menarche", VarP = "g3_Dgroup_P" },
				new MissingDataLookup {Id = 2, Var = "BMI", VarP = "BMI_Dgroup_P" },
				new MissingDataLookup { Id = 3, Var = "BBD", VarP = "BBD_Dgroup_P" },
				new MissingDataLookup { Id = 4, Var = "FH_BC", VarP = "FH_BC_Dgroup_P" },
				new MissingDataLookup { Id = 5, Var = "alcohol", VarP = "e1_Dgroup_P" },
				new MissingDataLookup { Id = 6, Var = "BIRTH", VarP = "Is_Birth_Dgroup_P" },
				new MissingDataLookup { Id = 7, Var = "birthnumber", VarP = "Tnum_livebirth_P" }
			};

			// Type numbers the 128 combinations of seven variables, each set to 1 or 2, with g
			// changing fastest: all 1s is type 1, only birthnumber at 2 is type 2, only BMI at 2
			// is 1 + 32 = 33, and all 2s is 128.
			var type = 1;
			for (var a = 1; a <= 2; a++)
			{
				for (var b = 1; b <= 2; b++)
				{
					for (var c = 1; c <= 2; c++)
					{
						for (var d = 1; d <= 2; d++)
						{
							for (var e = 1; e <= 2; e++)
							{
								for (var f = 1; f <= 2; f++)
								{
									for (var g = 1; g <= 2; g++)
									{
										// Each lookup Id from 1 to 7 is also the index used by
										// VariableNames and by LoadMissingData's cases, so this
										// list's order must stay aligned with both.
										foreach (var lookup in varNames)
										{

											var val = 0;
											switch (lookup.Var)
											{
												case "menarche":

													val = a;

													break;
												case "BMI":

													val = b;

													break;
												case "BBD":

													val = c;

													break;
												case "FH_BC":

													val = d;

													break;
												case "alcohol":

													val = e;

													break;
												case "BIRTH":

													val = f;

													break;
												case "birthnumber":

													val = g;

													break;
											}

											lookup.Value = val;
											lookup.Type = type;

											_repo.InsertMissingDataLookup(lookup);

										}

										type++;

									}
								}
							}
						}
					}
				}
			}

			_repo.SaveChanges();
		}

		public void RefreshMissingData()
		{
			_repo.RemoveMissingData();

			// Type 1 is skipped because it has no variable at 2; its id list would be empty and
			// ids.First() in CreateMissingDataRow would throw.
			for (var i = 2; i <= 128; i++)
			{
				var missingValues = _repo.GetMissingDataLookupByType(i).Select(lookup => lookup.Id).ToList();

				CreateMissingDataRow(missingValues, i);

			}
		}


		private void CreateMissingDataRow(List<int> ids, int type)
		{
			// CombineMissingData removes ids from this list as it recurses, so the list is used up
			// here.
			var missingData = CombineMissingData(new List<MissingData>(), ids, ids.First(), type);

			// need to remove these combinasions (some probability zero)
			foreach (var row in missingData.Where(x => (x.BirthI == 0) && (x.BirthNumberI == 0)))
			{
				// With birth and birth number both at level 0, BirthNumberP becomes 100, which the
				// division below turns into a factor of 1, so birth number leaves the product
				// unchanged.
				row.BirthNumberP = 100;
			}


			// Rows pairing birth level 0 with a birth number level above 0, or the reverse, are
			// dropped; a row with either index null stays, since null is neither equal to 0 nor
			// above it.
			missingData.RemoveAll(x => (x.BirthI == 0) && (x.BirthNumberI > 0));
			missingData.RemoveAll(x => (x.BirthI > 0) && (x.BirthNumberI == 0));


			// add together all the combinations to come to a total 
			foreach (var miss in missingData)
			{
				var count = 0;
				double comb = 1;

				if (miss.MenarcheI != null)
				{
					if (miss.MenarcheP != null)
					{
						count++;
						comb = comb * (double)miss.MenarcheP;
					}
				}

				if (miss.BMII != null)
				{
					if (miss.BMIP != null)
					{
						count++;
						comb = comb * (double)miss.BMIP;
					}
				}

				if (miss.BBDI != null)
				{
					if (miss.BBDP != null)
					{
						count++;
						comb = comb * (double)miss.BBDP;
					}
				}

				if (miss.FHBCI != null)
				{
					if (miss.FHBCP != null)
					{
						count++;
						comb = comb * (double)miss.FHBCP;
					}
				}

				if (miss.AlcoholI != null)
				{
					if (miss.AlcoholP != null)
					{
						count++;
						comb = comb * (double)miss.AlcoholP;
					}
				}

				if (miss.BirthI != null)
				{
					if (miss.BirthP != null)
					{
						count++;
						comb = comb * (double)miss.BirthP;
					}
				}

				if (miss.BirthNumberI != null)
				{
					if (miss.BirthNumberP != null)
					{
						count++;
						comb = comb * (double)miss.BirthNumberP;
					}
				}


				// Each P is on a scale of 100, so the product is divided by 100 raised to count; a
				// count of 1 falls to the default. Example: P values 50 and 20 give comb 1000,
				// count 2, and 1000 / 10000 = 0.1.
				long divider;
				switch (count)
				{
					case 2:
						divider = 10000;
						break;
					case 3:
						divider = 1000000;
						break;
					case 4:
						divider = 100000000;
						break;
					case 5:
						divider = 10000000000;
						break;
					case 6:
						divider = 1000000000000;
						break;
					case 7:
						divider = 100000000000000;
						break;
					default:
						divider = 100;
						break;
				}

				comb = comb / divider;

				miss.Combine = comb;
			}

			// The rows are only added by InsertListOfMissingData; the SaveChanges call that
			// follows writes them.
			_repo.InsertListOfMissingData(missingData);
			_repo.SaveChanges();
		}

		/// <summary>
		/// Recursive function that takes ids of missing variables and
		/// combines them all to make compound lists for all combinations of variables
		/// </summary>
		public List<MissingData> CombineMissingData(List<MissingData> missingData, List<int> ids, int currentId, int type)
		{
			// All Default dataset items are loaded on each recursive step. Count is the number of
			// items whose Name matches this variable's name exactly, with case counting.
			var datasets = _repo.GetDataSetItemsBySetName("Default").ToList();

			var count = datasets.Count(x => x.Name == VariableNames[currentId]);

			// Each existing row is copied once per level of the current variable, so three BMI
			// levels followed by two birth levels give 3 rows and then 6. The first step starts
			// from new rows that carry the type.
			if (missingData.Count > 0)
			{
				var newMissingData = new List<MissingData>();

				foreach (var md in missingData)
				{
					for (var i = 0; i < count; i++)
					{
						newMissingData.Add(LoadMissingData(datasets, new MissingData(md), currentId, i));
					}
				}

				missingData = newMissingData;
			}
			else
			{
				for (var i = 0; i < count; i++)
				{
					missingData.Add(LoadMissingData(datasets, new MissingData(type), currentId, i));
				}
			}

			// Removing the handled id before recursing is what ends the recursion once the list is
			// empty.
			ids.Remove(currentId);

			if (ids.Count > 0)
			{
				missingData = CombineMissingData(missingData, ids, ids.First(), type);
			}

			return missingData;
		}

		private static readonly string[] VariableNames = {
					"",
					"menarche",
					"bmi",
					"bbd",
					"fhbc",
					"alcohol",
					"birth",
					"birthNumber" };


		/// <summary>
		/// Sets the level index and its P for the variable picked by currentId, taken from the
		/// dataset item with that index; First throws if there is none. Birth number also takes
		/// BreastfeedP from the breastfeed item with the same index.
		/// </summary>
		private MissingData LoadMissingData(List<DataSetItem> datasets, MissingData missingDataItem, int currentId, int i)
		{
			switch (currentId)
			{
				case 1:
					missingDataItem.MenarcheI = i;
					missingDataItem.MenarcheP = datasets.First(x => x.I == i && x.Name.ToLower() == "menarche").P;
					break;
				case 2:
					missingDataItem.BMII = i;
					missingDataItem.BMIP = datasets.First(x => x.I == i && x.Name.ToLower() == "bmi").P;
					break;
				case 3:
					missingDataItem.BBDI = i;
					missingDataItem.BBDP = datasets.First(x => x.I == i && x.Name.ToLower() == "bbd").P;
					break;
				case 4:
					missingDataItem.FHBCI = i;
					missingDataItem.FHBCP = datasets.First(x => x.I == i && x.Name.ToLower() == "fhbc").P;
					break;
				case 5:
					missingDataItem.AlcoholI = i;
					missingDataItem.AlcoholP = datasets.First(x => x.I == i && x.Name.ToLower() == "alcohol").P;
					break;
				case 6:
					missingDataItem.BirthI = i;
					missingDataItem.BirthP = datasets.First(x => x.I == i && x.Name.ToLower() == "birth").P;
					break;
				case 7:
					missingDataItem.BirthNumberI = i;
					missingDataItem.BirthNumberP = datasets.First(x => x.I == i && x.Name.ToLower() == "birthnumber").P;
					missingDataItem.BreastfeedP = datasets.First(x => x.I == i && x.Name.ToLower() == "breastfeed").P;
					break;
			}

			return missingDataItem;
		}


		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				_repo.Dispose();
			}
		}
	}
}
