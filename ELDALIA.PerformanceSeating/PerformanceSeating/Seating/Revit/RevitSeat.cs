using Autodesk.Revit.DB;
using ELDALIA.PBRevitUtils.Families;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;

namespace PerformanceSeating.Seating.Revit;

/// <summary>
/// A seat of one family type, sized from the type's shared parameters, laid out along its row by
/// RevitRow and placed in the document as a SeatFamilyElement.
/// </summary>
public class RevitSeat : Seat
{
    public SeatFamilyType SeatFamilyType { get; private set; }
    public SeatPlanGeometry SeatGeometry { get; private set; }
    public RowSectionGeometry SectionGeometry { get; private set; }

    /// <summary>
    /// The placed seat; null until PlaceSeat succeeds.
    /// </summary>
    public SeatFamilyElement SeatElement { get; private set; }

    /// <summary>
    /// Which ends of the seat carry a standard (armrest) of their own: the leading end lies toward
    /// the house-right end of the row, the trailing end toward the house-left end.
    /// </summary>
    public bool HasLeadingStandard { get; private set; }
    public bool HasTrailingStandard { get; private set; }

    /// <summary>
    /// Throws when the document holds no type of that name in that family.
    /// </summary>
    public RevitSeat(string familyName, string typeName, Document doc, double addedWidth)
    {
        FamilySymbol fs = new FilteredElementCollector(doc)
            .OfClass(typeof(FamilySymbol))
            .Cast<FamilySymbol>()
            .FirstOrDefault(x => x.FamilyName == familyName && x.Name == typeName)
            ?? throw new ArgumentException($"No seat type {familyName} : {typeName} in the document");
        SeatFamilyType = new SeatFamilyType(fs);
        Width = fs.GetTypeParameter(RevitSystemSettings.SeatWidthGuid)?.AsDouble() ?? 0;
        AddedWidth = addedWidth;
        StandardWidth = fs.GetTypeParameter(RevitSystemSettings.StandardWidthGuid)?.AsDouble() ?? 0;
        EndStandardWidth = fs.GetTypeParameter(RevitSystemSettings.EndStandardWidthGuid)?.AsDouble() ?? 0;
        HasEndStandard = Convert.ToBoolean(fs.GetTypeParameter(RevitSystemSettings.HasEndStandardGuid)?.AsInteger() ?? 0);
        IsSharedStandard = Convert.ToBoolean(fs.GetTypeParameter(RevitSystemSettings.IsSharedStandardGuid)?.AsInteger() ?? 0);
        SeatGroupCount = SeatFamilyType.SeatGroupCount;
    }

    public override Seat Clone() => (Seat)MemberwiseClone();

    public void SetSeatPlanGeometry(SeatPlanGeometry geometry)
    {
        SeatGeometry = geometry;
    }

    public void SetRowSectionGeometry(RowSectionGeometry geometry)
    {
        SectionGeometry = geometry;
    }

    /// <summary>
    /// Gives the seat the end standard of its row, at its leading or its trailing end.
    /// </summary>
    public void SetEndStandard(bool leading)
    {
        if (leading) { HasLeadingStandard = true; }
        else { HasTrailingStandard = true; }
    }

    public void SetBothStandards()
    {
        HasLeadingStandard = true;
        HasTrailingStandard = true;
    }

    /// <summary>
    /// Places the seat in the document, inside the caller's transaction, with its added width in
    /// its AddGap parameter. False when there is no work plane, family type or focus point to
    /// place it with.
    /// </summary>
    public bool PlaceSeat()
    {
        SeatElement = SeatFamilyElement.InsertSeatFamilyElement(this);
        SeatElement?.FamilyInstance.GetInstanceParameter(RevitSystemSettings.AddGapGuid)?.Set(AddedWidth);
        return SeatElement != null;
    }
}
