/*
 * Splits a value into its whole number and a fraction, trying denominators from 1 upward.
 */
using System;

namespace ELDALIA.PBUtils.Converters
{
    public static class FractionConverters
    {
        /// <summary>
        /// Writes a value as a whole number and the simplest fraction within the tolerance, e.g.
        /// 0.625 as "5/8", 1.5 as "1 1/2", 0 as "0" and 1 as "1".
        /// </summary>
        public static string DecimalToFractionString(double value, double tolerance)
        {
            string sign = value < 0 ? "-" : "";
            value = Math.Abs(value);
            double whole = Math.Floor(value);
            double part = value - whole;
            int denominator = 1;
            // The first denominator within tolerance ends the search, so the fraction is in lowest
            // terms; 0.625 at 0.001 stops at 8, giving 5/8.
            while (Math.Abs(part - Math.Round(part * denominator) / denominator) > tolerance)
            {
                denominator++;
            }
            int numerator = (int)Math.Round(part * denominator);
            // A part near 1 becomes a whole: 0.999 at 0.01 gives 1/1, then "1".
            if (numerator == denominator)
            {
                whole++;
                numerator = 0;
            }
            if (numerator == 0)
            {
                return sign + whole.ToString();
            }
            string fraction = numerator.ToString() + "/" + denominator.ToString();
            return sign + (whole == 0 ? fraction : whole.ToString() + " " + fraction);
        }
    }
}
