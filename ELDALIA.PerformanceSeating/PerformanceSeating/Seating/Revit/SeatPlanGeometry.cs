using Autodesk.Revit.DB;
using ELDALIA.PerformanceSeating.Seating.Revit;

namespace PerformanceSeating.Seating.Revit;

/// <summary>
/// Where one seat lies in plan. It starts at a point on the row's reference line and takes its
/// width along the line, from the house-left end toward the house-right end. It is inserted at the
/// middle of that stretch, turned to the line there and facing the focal point's side of it.
/// </summary>
public class SeatPlanGeometry
{
    public RowReference RowReference { get; }
    public XYZ LeadingPoint { get; }
    public XYZ InsertionPoint { get; }

    /// <summary>
    /// Radians about Z from the X axis to the seat's side-to-side (hand) direction.
    /// </summary>
    public double Rotation { get; }

    /// <summary>
    /// A standard shared with the next (leading) or the previous (trailing) seat is turned halfway
    /// between the two seats' rotations.
    /// </summary>
    public double LeadingStdRotation { get; private set; }
    public double TrailingStdRotation { get; private set; }

    public SeatPlanGeometry(double width, XYZ startPoint, RowReference rowReference, XYZ focalPoint, double orientation)
    {
        RowReference = rowReference;
        IList<XYZ> line = rowReference.Curve.GeometryCurve.Tessellate();
        if (!line[0].IsAlmostEqualTo(rowReference.HLEndPoint)) { line = line.Reverse().ToList(); }
        double start = DistanceAlong(line, startPoint);
        LeadingPoint = PointAlong(line, start + width, out _);
        InsertionPoint = PointAlong(line, start + width / 2, out XYZ direction);
        // As RevitRow turns a row: a focal point on the left of the line's direction turns the
        // seat half a turn.
        double facing = direction.AngleOnPlaneTo(focalPoint - InsertionPoint, XYZ.BasisZ) < Math.PI ? Math.PI : 0;
        Rotation = XYZ.BasisX.AngleOnPlaneTo(direction, XYZ.BasisZ) + facing + orientation;
    }

    public void SetLeadingStdRotation(double seatRotation, double nextSeatRotation)
    {
        LeadingStdRotation = Halfway(seatRotation, nextSeatRotation);
    }

    public void SetTrailingStdRotation(double previousSeatRotation, double seatRotation)
    {
        TrailingStdRotation = Halfway(previousSeatRotation, seatRotation);
    }

    private static double Halfway(double from, double to)
    {
        return from + Math.IEEERemainder(to - from, 2 * Math.PI) / 2;
    }

    /// <summary>
    /// How far a point lies along the polyline, measured on the segment it comes nearest to lying
    /// on; past the last point the last segment is extended.
    /// </summary>
    private static double DistanceAlong(IList<XYZ> line, XYZ point)
    {
        double travelled = 0, along = 0, leastDetour = double.MaxValue;
        for (int i = 0; i < line.Count - 1; i++)
        {
            double length = line[i].DistanceTo(line[i + 1]);
            double detour = line[i].DistanceTo(point) + point.DistanceTo(line[i + 1]) - length;
            if (detour < leastDetour)
            {
                leastDetour = detour;
                along = travelled + line[i].DistanceTo(point);
            }
            travelled += length;
        }
        return along;
    }

    /// <summary>
    /// The point at a distance along the polyline and the direction of its segment there; past
    /// either end the end segment is extended.
    /// </summary>
    private static XYZ PointAlong(IList<XYZ> line, double distance, out XYZ direction)
    {
        int i = 0;
        double length = line[0].DistanceTo(line[1]);
        while (distance > length && i < line.Count - 2)
        {
            distance -= length;
            i++;
            length = line[i].DistanceTo(line[i + 1]);
        }
        direction = (line[i + 1] - line[i]) / length;
        return line[i] + direction * distance;
    }
}
