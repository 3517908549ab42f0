/*
 * Checks how Variables turns raw answers into the categories and values the model uses, including
 * what an unknown answer gives.
 */
using RiskPredictionModel.Common.Models;
using Xunit;

namespace RiskPredictionModel.Common.Tests
{
    public class VariablesTests
    {
        [Theory]
        [InlineData(24.9, 0)]
        [InlineData(25, 1)]
        [InlineData(47, 5)]
        [InlineData(74.9, 10)]
        [InlineData(75, 11)]
        public void AgeFallsInFiveYearBands(double age, int band)
        {
            // The bands start at 25: for 47, (47 - 25) / 5 = 4.4, rounded down to 4, plus 1 is
            // band 5; any age below 25 is band 0.
            Assert.Equal(band, new Variables { Age = age }.AgeP);
        }

        /// <summary>
        /// The category falls as menarche age rises; under 8 and from 17 on give 0.
        /// </summary>
        [Theory]
        [InlineData(null, null)]
        [InlineData(7.9, 0)]
        [InlineData(8.0, 6)]
        [InlineData(12.0, 5)]
        [InlineData(16.5, 1)]
        [InlineData(17.0, 0)]
        public void MenarcheAgeGivesItsCategory(double? menarche, int? category)
        {
            Assert.Equal(category, new Variables { Menarche = menarche }.MenarcheP);
        }

        [Fact]
        public void BirthNumberIsCappedAndGivesTheBirthFlag()
        {
            // Birth numbers above 14 are capped at 14.
            Assert.Equal(14, new Variables { BirthNumber = 20 }.BirthNumberP);
            Assert.Equal(3, new Variables { BirthNumber = 3 }.BirthNumberP);
            Assert.Equal(1, new Variables { BirthNumber = 3 }.Birth);
            Assert.Equal(0, new Variables { BirthNumber = 0 }.Birth);

            var unknown = new Variables();
            Assert.Null(unknown.BirthNumberP);
            Assert.Null(unknown.Birth);
        }

        [Fact]
        public void BreastfeedingMonthsComeFromTheAnswerOrTheNumberOfBirths()
        {
            // A given answer is capped at 300 months; without one the value comes from the birth
            // number, and with neither answer it is null.
            Assert.Equal(300, new Variables { Breastfeed = 400, BirthNumber = 2 }.BreastfeedP);
            Assert.Equal(10, new Variables { Breastfeed = 10, BirthNumber = 2 }.BreastfeedP);
            Assert.Equal(0, new Variables { BirthNumber = 0 }.BreastfeedP);
            Assert.Equal(28.2873134, new Variables { BirthNumber = 2 }.BreastfeedP);
            Assert.Equal(220.666667, new Variables { BirthNumber = 20 }.BreastfeedP);
            Assert.Null(new Variables().BreastfeedP);
        }

        [Theory]
        [InlineData(60.0, 160.0, 0)]
        [InlineData(45.0, 160.0, 1)]
        [InlineData(70.0, 160.0, 2)]
        [InlineData(80.0, 160.0, 3)]
        [InlineData(null, 160.0, null)]
        [InlineData(60.0, null, null)]
        public void BmiGivesItsCategory(double? weight, double? height, int? category)
        {
            // With height 160 cm, 60 kg gives a BMI near 23.4 (category 0), 45 kg near 17.6 (1),
            // 70 kg near 27.3 (2) and 80 kg near 31.3 (3).
            Assert.Equal(category, new Variables { Weight = weight, Height = height }.BMIP);
        }

        [Fact]
        public void HeightIsCentredOn160AndMissingGivesZero()
        {
            Assert.Equal(12, new Variables { Height = 172 }.Height_New);
            Assert.Equal(0, new Variables().Height_New);
        }
    }
}
