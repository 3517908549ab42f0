/*
 * Checks how ResultSet picks its five-year, ten-year and lifetime summaries from its rows, with no
 * database involved.
 */
using System.Linq;
using RiskPredictionModel.Common.Models;
using Xunit;

namespace RiskPredictionModel.Common.Tests
{
    public class ResultSetTests
    {
        /// <summary>
        /// Row i is age 40 + i with ImputedRisk i/100 and AgeCumlitiveRisk i/10, so each summary
        /// value shows which row it took.
        /// </summary>
        private static ResultSet WithRows(int count)
        {
            var set = new ResultSet();
            set.ResultItems.AddRange(Enumerable.Range(1, count).Select(i => new RiskResultItem
            {
                Age = 40 + i,
                ImputedRisk = i / 100.0,
                AgeCumlitiveRisk = i / 10.0
            }));
            return set;
        }

        [Fact]
        public void TooFewRowsForASummaryGiveZero()
        {
            var empty = WithRows(0);
            Assert.Equal(0, empty.LifetimeAbsoluteRisk);
            Assert.Equal(0, empty.LifetimeCumlitiveRisk);

            var four = WithRows(4);
            Assert.Equal(0, four.FiveYearAbsoluteRisk);
            Assert.Equal(0, four.FiveYearCumlitiveRisk);

            // Nine rows are enough for the fifth row, age 45, but not for a tenth, so the ten-year
            // figures are zero.
            var nine = WithRows(9);
            Assert.Equal(0.05, nine.FiveYearAbsoluteRisk);
            Assert.Equal(0, nine.TenYearAbsoluteRisk);
            Assert.Equal(0, nine.TenYearCumlitiveRisk);
        }

        [Fact]
        public void SummariesPickTheirRowInAgeOrder()
        {
            var set = WithRows(12);
            // Reversed, the list no longer runs by age, yet the fifth row by age (45) and the last
            // by age (52) are still the ones chosen.
            set.ResultItems.Reverse();

            Assert.Equal(0.05, set.FiveYearAbsoluteRisk);
            Assert.Equal(0.5, set.FiveYearCumlitiveRisk);
            Assert.Equal(0.10, set.TenYearAbsoluteRisk);
            Assert.Equal(1.0, set.TenYearCumlitiveRisk);
            Assert.Equal(0.12, set.LifetimeAbsoluteRisk);
            Assert.Equal(1.2, set.LifetimeCumlitiveRisk);
        }
    }
}
