using ELDALIA.PBUtils.Enumerators;
using ELDALIA.PBUtils.Strings;
using PBUtils.UI.Validation;
using Xunit;

namespace ELDALIA.Tests
{
    public class LengthStringTests
    {
        // The tester's job: a typed feet-inch length, rounded to the eighth inch as Program does.
        [Theory]
        [InlineData("2' 6 1/2\"", "2' - 6 1/2\"")]
        [InlineData("2.999", "3' - 0\"")]          // inches that round up to 12 carry into the feet
        [InlineData("0' 3.06\"", "0' - 3\"")]      // rounds to the nearest eighth
        public void TesterFormatsTypedFeetInchesToTheEighthAndCarries(string typed, string expected)
        {
            Assert.Equal(expected, new LengthString(typed, LengthFormat.FeetInches, .125).Result());
        }

        [Fact]
        public void DefaultRoundingIsAThirtySecond()
        {
            Assert.Equal("0' - 1 1/32\"", new LengthString("1 1/32\"", LengthFormat.FeetInches).Result());
        }

        [Theory]
        [InlineData("6 1/2\"", LengthFormat.Inches, "6 1/2\"")]
        [InlineData("3048 mm", LengthFormat.Millimeters, "3048")]
        [InlineData("3.048 m", LengthFormat.Meters, "3.048")]
        public void EachFormatGivesItsCleanedText(string typed, LengthFormat format, string expected)
        {
            Assert.Equal(expected, new LengthString(typed, format).Result());
        }

        [Theory]
        [InlineData("-3", LengthFormat.FeetInches)]
        [InlineData("'", LengthFormat.FeetInches)]
        [InlineData(null, LengthFormat.FeetInches)]
        [InlineData("1/0\"", LengthFormat.FeetInches)]
        [InlineData("2'", LengthFormat.Inches)]
        [InlineData("12 ft", LengthFormat.Millimeters)]
        public void InvalidTextIsRefused(string typed, LengthFormat format)
        {
            LengthString length = new LengthString(typed, format);
            Assert.False(length.ConfirmFormat());
            Assert.Equal("Error", length.Result());
        }

        // A length held in decimal feet is shown in millimetres and still kept in feet.
        [Fact]
        public void MetricLengthValidationDataShowsItsFeetInMillimetres()
        {
            var data = new LengthValidationData(10, UnitSystem.Metric);
            Assert.Equal("3048 mm", data.LengthDisplay);
            Assert.Equal(10, data.Length, 6);
        }
    }
}
