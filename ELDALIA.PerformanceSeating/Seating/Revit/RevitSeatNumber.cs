namespace ELDALIA.PerformanceSeating.Seating.Revit;

/// <summary>
/// Seat numbering for Revit rows; scheme data is picked from the scheme type and the row's
/// orientation.
/// </summary>
public class RevitSeatNumber : SeatNumber
{
    public RevitSeatNumber(SeatNumberSequence sequence) : base(sequence)
    {
    }
    public RevitSeatNumber(int id, string description) : base(id, description)
    {
    }
    /// <summary>
    /// Returns null when the scheme type is not one of the four handled here, so callers must
    /// handle a missing scheme.
    /// </summary>
    public static SeatNumberSchemeData? GetSchemeData(RevitRow row, SeatNumberScheme scheme)
    {
        switch (scheme.SchemeType)
        {
            case SeatNumberSchemeType.Manual:
                return GetManualSchemeData(scheme, row);
            // Odd-Sequential-Even and Sequential Groups schemes both depend on the row orientation
            // and share the same lookup.
            case SeatNumberSchemeType.NumericalEvenOdd:
                return GetOrientationSchemeData(scheme, row);
            // Row sequential numbering uses one scheme for every row, whatever its orientation.
            case SeatNumberSchemeType.NumericalSequential:
                return scheme.SequentialScheme;
            case SeatNumberSchemeType.NumericalSequentialGroups:
                return GetOrientationSchemeData(scheme, row);
            default:
                return null;
        }
    }

    /// <summary>
    /// Returns the SeatNumberSchemeData associated with the Manual Seat Number Type
    /// </summary>
    private static SeatNumberSchemeData? GetManualSchemeData(SeatNumberScheme scheme, RevitRow row)
    {
        switch (scheme.ManualSequence)
        {
            case SeatNumberSequence.Odd:
                return scheme.OddScheme;
            case SeatNumberSequence.Even:
                return scheme.EvenScheme;
            // The manual sequential sequence takes the sequential scheme.
            case SeatNumberSequence.Sequential:
                return scheme.SequentialScheme;
            default:
                return null;
        }
    }

    /// <summary>
    /// Returns the SeatNumberSchemeData associated with the row if it has an orientation of Center, HL or HR.
    /// </summary>
    private static SeatNumberSchemeData? GetOrientationSchemeData(SeatNumberScheme scheme, RevitRow row)
    {
        // Rows with any orientation other than Center, HL or HR get no scheme data.
        switch (row.RowReference.Orientation)
        {
            case RowOrientation.Center:
                return scheme.CenterScheme;
            case RowOrientation.HouseLeft:
                return scheme.HLScheme;
            case RowOrientation.HouseRight:
                return scheme.HRScheme;
            default:
                // it is not a standard row
                return null;
        }
    }
}
