/*
 * Converts to millimeters at 25.4 per inch: 2 inches give a MetricLength of 50.8.
 */
namespace ELDALIA.PBUtils.Converters
{
    /// <summary>
    /// A length in inches.
    /// </summary>
    public class ImperialLength
    {
        private readonly double _inches;

        public ImperialLength(double inches)
        {
            _inches = inches;
        }

        public double ToInches() => _inches;

        public MetricLength ToMetricLength() => new MetricLength(_inches * 25.4);
    }
}
