namespace PerformanceSeating.Seating.Revit;

/// <summary>
/// Colour choices for focus point types.
/// </summary>
public enum FocusPointTypeColor
{
    Blue, Cyan, Green, Magenta, Orange, Red, Violet, Yellow
}
