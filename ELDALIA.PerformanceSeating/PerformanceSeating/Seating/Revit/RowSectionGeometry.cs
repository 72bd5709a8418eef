using Autodesk.Revit.DB;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;

namespace PerformanceSeating.Seating.Revit;

/// <summary>
/// The work plane a row's seats are placed on: the reference line's own sketch plane, or a level
/// plane on the floor found under the row.
/// </summary>
public class RowSectionGeometry
{
    private static readonly (ElevationCategory Flag, BuiltInCategory Category)[] FloorCategories =
    {
        (ElevationCategory.Floors, BuiltInCategory.OST_Floors),
        (ElevationCategory.GenericModels, BuiltInCategory.OST_GenericModel),
        (ElevationCategory.SpecialtyEquipment, BuiltInCategory.OST_SpecialityEquipment)
    };

    public RowReference ReferenceObject { get; }
    public SketchPlane WorkPlane { get; private set; }

    public RowSectionGeometry(RowReference rowReference)
    {
        ReferenceObject = rowReference;
        SetToReferencePlane();
    }

    public void SetToReferencePlane()
    {
        WorkPlane = ReferenceObject.ReferenceCurve.HostPlane;
    }

    /// <summary>
    /// Moves the work plane to the top of the nearest element of the given categories under the
    /// middle of the row, in the given direction from the reference line and within the user's
    /// maximum floor distance; seats do not count. Creates a sketch plane, so it needs an open
    /// transaction. False, with the work plane unchanged, when no element is found.
    /// </summary>
    public bool SetToFloor(FloorPlaneDirection direction, ElevationCategory categories)
    {
        Document doc = ReferenceObject.Curve.Document;
        XYZ middle = PlanCommands.GetApproximateMidPoint(ReferenceObject.Curve.GeometryCurve, out _);
        List<double> rises = FloorCategories
            .Where(c => categories.HasFlag(c.Flag))
            .SelectMany(c => new FilteredElementCollector(doc).OfCategory(c.Category).WhereElementIsNotElementType())
            .Where(e => !SeatFamily.IsValidSeatFamily(e))
            .Select(e => e.get_BoundingBox(null))
            .Where(box => box != null && box.Min.X <= middle.X && middle.X <= box.Max.X
                          && box.Min.Y <= middle.Y && middle.Y <= box.Max.Y)
            .Select(box => box.Max.Z - middle.Z)
            .Where(rise => Math.Abs(rise) <= UserSettings.Instance.MaxFloorDistance
                           && (direction != FloorPlaneDirection.Above || rise >= 0)
                           && (direction != FloorPlaneDirection.Below || rise <= 0))
            .ToList();
        if (rises.Count == 0) { return false; }
        double elevation = middle.Z + rises.OrderBy(Math.Abs).First();
        WorkPlane = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, elevation)));
        return true;
    }
}
