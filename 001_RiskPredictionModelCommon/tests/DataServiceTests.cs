/*
 * Checks the seeded missing-data tables: the lookup that flags which variables each type leaves
 * unknown, and the weighted rows for each of the 128 types.
 */
using System.Linq;
using RiskPredictionModel.Common.Data;
using Xunit;

namespace RiskPredictionModel.Common.Tests
{
    [Collection("Database")]
    public class DataServiceTests
    {
        [Fact]
        public void LookupFlagsTheMissingVariablesOfEachType()
        {
            using (var dataService = new DataService())
            {
                // The database exists, so a second call must not add rows.
                dataService.CreateDatabaseIfMissing();
            }

            using (var context = new RiskPredictionModelContext(DatabaseFixture.ConnectionString))
            {
                Assert.Equal(896, context.MissingDataLookup.Count());
            }

            using (var repo = new Repository())
            {
                // Type 1 carries no flags, so no variable is missing.
                Assert.Empty(repo.GetMissingDataLookupByType(1));
                // HasMissingData: birth 2 + alcohol 4 + 1 = 7.
                Assert.Equal(new[] { "alcohol", "BIRTH" }, repo.GetMissingDataLookupByType(7).Select(x => x.Var).OrderBy(x => x));
                // Type 128 flags every variable, so all seven lookup ids from 1 to 7 come back.
                Assert.Equal(Enumerable.Range(1, 7), repo.GetMissingDataLookupByType(128).Select(x => x.Id).OrderBy(x => x));
            }
        }

        [Fact]
        public void MissingDataRowsHoldNoMixedBirthStatesAndTheirWeightsAddUpToOne()
        {
            using (var repo = new Repository())
            {
                var rows = Enumerable.Range(1, 128).SelectMany(type => repo.GetMissingDataByType(type).ToList()).ToList();

                // The 35639 rows are every type's rows together; in each, birth and birth number
                // must be both zero or both above zero.
                Assert.Equal(35639, rows.Count);
                Assert.DoesNotContain(rows, x => (x.BirthI == 0 && x.BirthNumberI > 0) || (x.BirthI > 0 && x.BirthNumberI == 0));

                // Alcohol alone, and birth, birth number and alcohol together (1 + 2 + 4 + 1 = 8).
                Assert.Equal(1, rows.Where(x => x.Type == 5).Sum(x => x.Combine.Value), 9);
                Assert.Equal(1, rows.Where(x => x.Type == 8).Sum(x => x.Combine.Value), 9);
                // Even with birth at zero, a type-8 row keeps BirthNumberP at 100 rather than
                // zero.
                Assert.Equal(100, rows.First(x => x.Type == 8 && x.BirthI == 0).BirthNumberP);
            }
        }
    }
}
