namespace ELDALIA.PerformanceSeating.Seating.Revit;

/// <summary>
/// A selected element is not a bound seat reference line; the message is the element's id.
/// </summary>
public class InvalidReferenceLineException : Exception
{
    public InvalidReferenceLineException(string message) : base(message) { }
}
