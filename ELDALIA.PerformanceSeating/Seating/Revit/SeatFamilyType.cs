using Autodesk.Revit.DB;
using ELDALIA.PBRevitUtils.Families;

namespace ELDALIA.PerformanceSeating.Seating.Revit;

/// <summary>
/// One type (FamilySymbol) of a seat family.
/// </summary>
public class SeatFamilyType
{
    public FamilySymbol Family { get; }

    public string FamilyName => Family.FamilyName;

    public string TypeName => Family.Name;

    /// <summary>
    /// How many seats the type stands for (GangSeatCount); 0 when the family has no such parameter.
    /// </summary>
    public int SeatGroupCount { get; }

    /// <summary>
    /// Whether the type is flagged to be used as a seat (IsValidSeat): such types are the ones
    /// offered for layout and replacement.
    /// </summary>
    public bool IsSelected { get; }

    public SeatFamilyType(FamilySymbol fs)
    {
        Family = fs;
        SeatGroupCount = fs.GetTypeParameter(RevitSystemSettings.GangSeatCountGuid)?.AsInteger() ?? 0;
        IsSelected = SeatFamily.IsValidSeatFamily(fs);
    }

    /// <summary>
    /// Every type of the seat family, in the document's order.
    /// </summary>
    public static IList<SeatFamilyType> GetSeatFamilyTypes(SeatFamily seatFamily)
    {
        return new FilteredElementCollector(seatFamily.Family.Document)
            .OfClass(typeof(FamilySymbol))
            .Cast<FamilySymbol>()
            .Where(fs => fs.FamilyName == seatFamily.FamilyName)
            .Select(fs => new SeatFamilyType(fs))
            .ToList();
    }
}
