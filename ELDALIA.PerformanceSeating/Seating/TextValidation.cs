/*
 * Small checks meant to be chained: parse the text with ValidateInteger first, then test the
 * parsed number for sign or parity.
 */
namespace ELDALIA.PerformanceSeating.Seating
{
    /// <summary>
    /// Checks on values typed as text.
    /// </summary>
    public static class TextValidation
    {
        /// <summary>
        /// Returns false and sets result to 0 for null, empty, non-numeric or out-of-range text,
        /// such as "3.5" or "3000000000".
        /// </summary>
        public static bool ValidateInteger(string value, out int result)
        {
            return int.TryParse(value, out result);
        }

        /// <summary>
        /// For a negative odd value the remainder is -1 (for example, -3 % 2), so comparing with 0
        /// still gives the right answer.
        /// </summary>
        public static bool IsEven(int value)
        {
            return value % 2 == 0;
        }

        public static bool ValidatePositiveValue(int value)
        {
            return value > 0;
        }

        public static bool ValidateEvenValue(int value)
        {
            return IsEven(value);
        }

        public static bool ValidateOddValue(int value)
        {
            return !IsEven(value);
        }

        /// <summary>
        /// Null or empty text fails; "A12" passes and "1A" fails.
        /// </summary>
        public static bool ValidateStartingCharIsLetter(string value)
        {
            return !string.IsNullOrEmpty(value) && char.IsLetter(value[0]);
        }
    }
}
