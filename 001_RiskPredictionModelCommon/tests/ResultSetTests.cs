using System.Linq;
using RiskPredictionModel.Common.Models;
using Xunit;

namespace RiskPredictionModel.Common.Tests
{
    public class ResultSetTests
    {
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

            var nine = WithRows(9);
            Assert.Equal(0.05, nine.FiveYearAbsoluteRisk);
            Assert.Equal(0, nine.TenYearAbsoluteRisk);
            Assert.Equal(0, nine.TenYearCumlitiveRisk);
        }
    }
}
