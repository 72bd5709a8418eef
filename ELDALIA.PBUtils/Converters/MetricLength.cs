/*
 * Converts to inches by dividing by 25.4: 254 millimeters give an ImperialLength of 10 inches.
 */
namespace ELDALIA.PBUtils.Converters
{
    /// <summary>
    /// A length in millimeters.
    /// </summary>
    public class MetricLength
    {
        private readonly double _millimeters;

        public MetricLength(double millimeters)
        {
            _millimeters = millimeters;
        }

        public double ToMillimeters() => _millimeters;

        public ImperialLength ToImperialLength() => new ImperialLength(_millimeters / 25.4);
    }
}
