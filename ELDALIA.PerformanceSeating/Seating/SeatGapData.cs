using System;

namespace ELDALIA.PerformanceSeating.Seating
{
    /// <summary>
    /// The gap added to each seat's width, in decimal feet, as FloorDistanceData holds the floor
    /// distance: the user's default, rounded as the display units show it (1/16" or 0.1 mm).
    /// </summary>
    public class SeatGapData
    {
        public double GapDistance { get; private set; }

        private SeatGapData() { }

        public static SeatGapData GetDefault(UnitSystem units)
        {
            double gap = UserSettings.Instance.DefaultChairGap;
            return new SeatGapData
            {
                // Feet to millimetres is 304.8; a foot holds 192 sixteenths of an inch.
                GapDistance = units == UnitSystem.Metric
                    ? Math.Round(gap * 304.8, 1) / 304.8
                    : Math.Round(gap * 192) / 192
            };
        }
    }
}
