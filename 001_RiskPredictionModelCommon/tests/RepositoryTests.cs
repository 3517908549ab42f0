/*
 * Checks the repository's writes and reads against the shared database: names match in any case,
 * an insert-or-update replaces a beta set of the same name, and disposing one repository leaves
 * another usable.
 */
using System.Linq;
using RiskPredictionModel.Common.Data;
using RiskPredictionModel.Common.Models;
using Xunit;

namespace RiskPredictionModel.Common.Tests
{
    [Collection("Database")]
    public class RepositoryTests
    {
        [Fact]
        public void WritesReadBackByNameInAnyCase()
        {
            using (var repo = new Repository())
            {
                // These Trial rows stay in the shared database after the test, so other tests must
                // not count or reuse that name.
                repo.InsertOrUpdateBeta(new BetaVariables { BetaSetName = "Trial", Intercept = -9 });
                repo.InsertRiskRate(new RiskRate { RiskRateType = "Trial", Age = 30, Risk = 0.5 });
                repo.InsertDataSetItem(new DataSetItem { DataSetName = "Trial", Name = "bbd", I = 1, P = 20 });

                Assert.Equal(-9, repo.GetBetaBySet("TRIAL").Intercept);
                Assert.Contains("Trial", repo.GetBetaSetNames());
                Assert.Equal(0.5, repo.GetRiskRatesByType("trial").Single().Risk);
                Assert.Equal(20, repo.GetDataSetItemsBySetName("tRIAL").Single().P);
                // An unknown set name gives null rather than throwing.
                Assert.Null(repo.GetBetaBySet("Nothing"));
            }
        }

        [Fact]
        public void InsertOrUpdateBetaReplacesTheSetOfThatName()
        {
            using (var repo = new Repository())
            {
                repo.InsertOrUpdateBeta(new BetaVariables { BetaSetName = "Replaced", Intercept = -9 });
                repo.InsertOrUpdateBeta(new BetaVariables { BetaSetName = "Replaced", Intercept = -8 });
            }

            // A new repository reads from the database, so the replacement must already have been
            // saved by the first one.
            using (var repo = new Repository())
            {
                // Assert.Single with a value passes when exactly one name equals Replaced,
                // whatever else the list holds.
                Assert.Single(repo.GetBetaSetNames(), "Replaced");
                Assert.Equal(-8, repo.GetBetaBySet("Replaced").Intercept);
            }
        }

        [Fact]
        public void EachInstanceKeepsItsOwnContext()
        {
            var first = new Repository();

            using (var second = new Repository())
            {
                Assert.NotNull(second.GetBetaBySet("Default"));
            }

            Assert.NotNull(first.GetBetaBySet("Default"));
            first.Dispose();
        }
    }
}
