namespace PerformanceSeating.Seating.Revit;

/// <summary>
/// Colour choices for focus point types.
/// </summary>
public enum FocusPointTypeColor
{
    Blue, Cyan, Green, Magenta, Orange, Red, Violet, Yellow,
    /// <summary>
    /// A type name that is none of the colours.
    /// </summary>
    None
}
