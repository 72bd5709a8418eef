namespace ELDALIA.PBUtils.Strings
{
    /// <summary>
    /// The text layouts a LengthString checks and formats.
    /// </summary>
    public enum LengthFormat
    {
        FeetInches,
        Inches,
        Meters,
        Millimeters
    }
}
