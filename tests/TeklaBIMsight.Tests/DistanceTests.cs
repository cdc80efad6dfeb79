/*
 * Checks that Distance, holding a length in millimeters, is written as text in a chosen unit and
 * read back, with static formatting switches set before each call.
 */
namespace TeklaBIMsight.Tests
{
    using System.Globalization;
    using Tekla.Reviewer;
    using Xunit;

    public class DistanceTests
    {
        [Fact]
        public void WritesInTheUnitAndFractionsForImperialUnitsWhenAsked()
        {
            try
            {
                // These switches are static and shared with other tests, so they are set before
                // formatting.
                Distance.UseUnitsInDecimalString = false;
                Distance.UseFractionalFormat = false;
                // 25.4 mm / 10 gives 2.54 cm; 38.1 mm / 25.4 gives 1.5 in.
                Assert.Equal("2.54", new Distance(25.4).ToString("0.00", CultureInfo.InvariantCulture, UnitType.Centimeter));
                Assert.Equal("1.50", new Distance(38.1).ToString("0.00", CultureInfo.InvariantCulture, UnitType.Inch));

                Distance.UseFractionalFormat = true;
                Assert.Contains("1/2", new Distance(38.1).ToString("0.00", CultureInfo.InvariantCulture, UnitType.Inch));
                Assert.Equal("1500.00", new Distance(1500).ToString("0.00", CultureInfo.InvariantCulture, UnitType.Millimeter));

                Distance.UseFractionalFormat = false;
                // 608.9 mm is 23.97 in; at one decimal it becomes 24.0 in, which the expected text
                // shows carried into 2 whole feet.
                Assert.Equal("2'", new Distance(608.9).ToString("0'0.0\"", CultureInfo.InvariantCulture, UnitType.Foot));
            }
            finally
            {
                // Resetting keeps the shared switch from leaking into later tests.
                Distance.UseFractionalFormat = false;
            }
        }

        [Fact]
        public void ReadsTextInTheUnitAndGivesNaNForOtherText()
        {
            Distance result;
            Assert.True(Distance.TryParse("2.5", CultureInfo.InvariantCulture, UnitType.Centimeter, out result));
            Assert.Equal(25, result.Millimeters, 6);

            Assert.False(Distance.TryParse("far", CultureInfo.InvariantCulture, UnitType.Meter, out result));
            Assert.True(double.IsNaN(result.Millimeters));

            // Under the invariant culture the comma is expected to make this fail and leave NaN.
            Assert.False(Distance.TryParse("5'2,5\"", CultureInfo.InvariantCulture, UnitType.Foot, out result));
            Assert.True(double.IsNaN(result.Millimeters));
        }
    }
}
