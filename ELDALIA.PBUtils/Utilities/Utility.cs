using System;

namespace ELDALIA.PBUtils.Utilities
{
    public static class Utility
    {
        /// <summary>
        /// Digits kept by Round: the factory plan rounding (settings.json System.PlanRound).
        /// </summary>
        private const int RoundDigits = 3;

        /// <summary>
        /// Rounds a length to the plan precision, so sums of seat widths such as 18 × 20" compare
        /// equal to the row length they fill.
        /// </summary>
        public static double Round(double value)
        {
            return Math.Round(value, RoundDigits);
        }
    }
}
