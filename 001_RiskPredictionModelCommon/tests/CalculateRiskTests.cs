/*
 * Runs the risk calculation on the seeded database and checks its yearly rows and summaries, how
 * an unknown answer is weighed across the no and yes runs, and the average-risk path.
 */
using System;
using System.Linq;
using RiskPredictionModel.Common.Models;
using Xunit;

namespace RiskPredictionModel.Common.Tests
{
    [Collection("Database")]
    public class CalculateRiskTests
    {
        /// <summary>
        /// Answers every question; only alcohol varies, and null makes it an unknown answer.
        /// </summary>
        private static Variables EveryAnswer(int? alcohol = 1) => new Variables
        {
            Age = 45.5,
            Menarche = 13,
            BBD = 1,
            FH_BC = 0,
            Alcohol = alcohol,
            BirthNumber = 2,
            Breastfeed = 10,
            Height = 165,
            Weight = 70
        };

        [Fact]
        public void RiskWithEveryAnswerGivesOneRowAYearUpTo80()
        {
            using (var calculateRisk = new CalculateRisk())
            {
                var result = calculateRisk.Calculate(EveryAnswer());

                // From age 45.5 the rows run yearly from 46 through 80, which is 35 ages in all.
                Assert.Equal(Enumerable.Range(46, 35), result.ResultItems.Select(x => x.Age));

                // lp1 = Period1 0.05 + Age_G5 4.4457 + IsBirth -0.2 + 2 x -0.07 + BBD 0.4
                //     + Menarche4 0.1 + 10 x -0.004 + 5 cm x 0.01 + BMI2 0.1 + Alcohol 0.1 - 10.68
                //     = -5.8143; rr = e^lp1 / h1(45); lambda = h1 x rr + h2(45);
                // first row = h1 x rr / lambda x (1 - e^(-lambda x 0.5)).
                Assert.Equal(0.00149068709, result.ResultItems[0].ImputedRisk, 10);
                // The five-year figure is row 4, age 50, and the lifetime figure is the last row,
                // age 80.
                Assert.Equal(result.ResultItems[4].ImputedRisk, result.FiveYearAbsoluteRisk);
                Assert.Equal(result.ResultItems.Last().ImputedRisk, result.LifetimeAbsoluteRisk);
            }
        }

        [Fact]
        public void RiskWithAnUnknownAnswerWeighsTheImputedRunsByTheirShares()
        {
            using (var calculateRisk = new CalculateRisk())
            {
                var no = calculateRisk.Calculate(EveryAnswer(0));
                var yes = calculateRisk.Calculate(EveryAnswer(1));
                var unknown = calculateRisk.Calculate(EveryAnswer(null));

                Assert.Equal(35, unknown.ResultItems.Count);
                for (var i = 0; i < unknown.ResultItems.Count; i++)
                {
                    // Row by row, the unknown run must equal the no and yes AgeRisk values weighed
                    // 0.45 and 0.55.
                    var expected = 0.45 * no.ResultItems[i].AgeRisk + 0.55 * yes.ResultItems[i].AgeRisk;
                    Assert.Equal(expected, unknown.ResultItems[i].ImputedRisk, 12);
                }
            }
        }

        [Fact]
        public void AverageRiskUsesTheBaseRatesAndTheAverageSet()
        {
            using (var calculateRisk = new CalculateRisk())
            {
                var variables = new Variables { Age = 45.5, BetaDateSetName = "Default" };

                var result = calculateRisk.Calculate(variables, true);

                const double h1 = 0.0019610, h2 = 0.0013;
                // This is the first-row formula with rr = 1, so lambda = h1 + h2, and the 0.5 is
                // the half year from 45.5 to the first row at 46.
                Assert.Equal(h1 / (h1 + h2) * (1 - Math.Exp(-(h1 + h2) * 0.5)), result.ResultItems[0].ImputedRisk, 12);
                // The average call rewrites the set name on the caller's Variables from Default to
                // Average, so a caller reusing that object sees the new name.
                Assert.Equal("Average", variables.BetaDateSetName);
            }
        }

        [Fact]
        public void AnAgePastTheProjectionGivesNoRowsAndZeroSummaries()
        {
            using (var calculateRisk = new CalculateRisk())
            {
                var variables = EveryAnswer();
                // At 80.5 no whole age up to 80 is left, so there are no rows and every summary
                // falls back to zero.
                variables.Age = 80.5;

                var result = calculateRisk.Calculate(variables);

                Assert.Empty(result.ResultItems);
                Assert.Equal(0, result.FiveYearAbsoluteRisk);
                Assert.Equal(0, result.TenYearAbsoluteRisk);
                Assert.Equal(0, result.LifetimeAbsoluteRisk);
            }
        }
    }
}
