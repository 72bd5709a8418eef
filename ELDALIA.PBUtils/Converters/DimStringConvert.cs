/*
 * Checks and converts feet-inch, inch and metric length text with three anchored patterns built on
 * one number pattern. Every public reader goes through Match, which trims the text and refuses it
 * unless a number was captured and any denominator is nonzero. The filters then give back cleaned
 * text, and the converters add the captured groups up into decimal feet.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ELDALIA.PBUtils.Converters
{
    /// <summary>
    /// Checks and converts length text. The filters give the text trimmed, with its spaces
    /// single, or "Error" when it is no length of that kind.
    /// </summary>
    public static class DimStringConvert
    {
        /// <summary>
        /// Digits with an optional decimal part, or a decimal part alone, e.g. 12, 12. or .5; no
        /// pattern takes a leading minus.
        /// </summary>
        private const string Number = @"\d+(?:\.\d*)?|\.\d+";

        // Feet, then inches with an optional fraction, e.g. 2' - 6 1/2", 2.5', 30", 1/2" or 2.5.
        private static readonly Regex FeetInches = new Regex(
            @"^(?:(?<ft>" + Number + @")\s*'\s*-?\s*)?(?:(?<in>" + Number + @")(?:\s+|\s*-\s*)?)?(?:(?<num>\d+)\s*/\s*(?<den>\d+))?\s*(?<mark>"")?$");

        // Inches with an optional fraction, e.g. 6 1/2" or 6.5.
        private static readonly Regex Inches = new Regex(
            @"^(?:(?<in>" + Number + @")(?:\s+|\s*-\s*)?)?(?:(?<num>\d+)\s*/\s*(?<den>\d+))?\s*""?$");

        // A decimal number with an optional unit, e.g. 3048, 3048 mm or 3.048 m.
        private static readonly Regex Metric = new Regex(@"^(?<n>" + Number + @")\s*(?:mm|m)?$");

        public static string StringFeetInchesFilter(string value)
        {
            return Match(FeetInches, value) == null ? "Error" : Clean(value);
        }

        public static string StringInchesFilter(string value)
        {
            return Match(Inches, value) == null ? "Error" : Clean(value);
        }

        public static string StringMetricFilter(string value)
        {
            Match match = Match(Metric, value);
            // Only the number is given back and the unit is dropped, e.g. "3048 mm" gives "3048".
            return match == null ? "Error" : match.Groups["n"].Value;
        }

        /// <summary>
        /// Decimal feet from feet-inch text; a number with neither mark is feet.
        /// </summary>
        public static double ImperialStrToDecFeet(string value)
        {
            Match match = Match(FeetInches, value) ?? throw new FormatException($"'{value}' is not a length in feet and inches");
            // Example: "2' - 6 1/2"" captures 2, 6 and 1/2, so inches is 6.5 and the result is 2 +
            // 6.5/12 ≈ 2.5417; "30"" has only the mark and gives 2.5, and a plain "2.5" is
            // returned as 2.5 feet.
            double inches = Parse(match.Groups["in"]) + Fraction(match);
            if (!match.Groups["ft"].Success && !match.Groups["mark"].Success)
            {
                return inches;
            }
            return Parse(match.Groups["ft"]) + inches / 12;
        }

        public static double MillimeterStrToDecFeet(string value)
        {
            Match match = Match(Metric, value) ?? throw new FormatException($"'{value}' is not a length in millimeters");
            // A foot is 304.8 millimeters, so "3048" gives 10.
            return Parse(match.Groups["n"]) / 304.8;
        }

        public static int CountCharactersInString(string value, char character)
        {
            int count = 0;
            foreach (char c in value)
            {
                if (c == character) count++;
            }
            return count;
        }

        private static Match Match(Regex regex, string value)
        {
            if (value == null) return null;
            Match match = regex.Match(value.Trim());
            // Every part of the patterns is optional, so empty text or a lone mark would match
            // without this check. A zero denominator is refused here, so Fraction never divides by
            // zero.
            bool hasNumber = match.Groups["ft"].Success || match.Groups["in"].Success || match.Groups["num"].Success || match.Groups["n"].Success;
            if (!match.Success || !hasNumber || (match.Groups["den"].Success && Parse(match.Groups["den"]) == 0))
            {
                return null;
            }
            return match;
        }

        private static double Fraction(Match match)
        {
            return match.Groups["num"].Success ? Parse(match.Groups["num"]) / Parse(match.Groups["den"]) : 0;
        }

        private static double Parse(Group group)
        {
            // An unmatched group counts as 0, and the invariant culture keeps '.' as the decimal
            // point.
            return group.Success ? double.Parse(group.Value, CultureInfo.InvariantCulture) : 0;
        }

        private static string Clean(string value)
        {
            // Runs of whitespace become one space, e.g. "2'   -  6"" gives "2' - 6"".
            return Regex.Replace(value.Trim(), @"\s+", " ");
        }
    }
}
