/*
 * Checks that resource strings load with their expected text; it needs no database, so it stays
 * out of the Database collection.
 */
using Xunit;

namespace RiskPredictionModel.Common.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void StringsLoadFromTheEmbeddedResources()
        {
            Assert.Equal("About", RiskPredictionModelResources.About);
            Assert.Equal("Run calculation", RiskPredictionModelResources.RunCalculation);
            Assert.StartsWith("By ultrasound or needle biopsy", RiskPredictionModelResources.QBBD);
            Assert.EndsWith("[Benign breast disease history?]", RiskPredictionModelResources.QBBD);
        }
    }
}
