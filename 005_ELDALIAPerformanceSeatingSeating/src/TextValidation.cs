namespace ELDALIA.PerformanceSeating.Seating
{
    /// <summary>
    /// Checks on numbers typed as text.
    /// </summary>
    public static class TextValidation
    {
        public static bool ValidateInteger(string value, out int result)
        {
            return int.TryParse(value, out result);
        }

        public static bool IsEven(int value)
        {
            return value % 2 == 0;
        }
    }
}
