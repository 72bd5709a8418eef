/*
 * Wraps a Revit model line used as a seating row reference and derives its row geometry from that
 * line and a focus point. Static entry points gather lines from the user's selection or pick, or
 * by scanning the document. They keep only model lines drawn in the configured center or end row
 * style and build instances from them. Plan area, row identifier and focus point are stored on the
 * element through RowReferenceSchema: they are read back at construction or load and written by
 * the constructor and Add methods. Alignment, orientation, reference point, distance and HL/HR end
 * points are recomputed from the curve on every read.
 */
namespace ELDALIA.PerformanceSeating.Seating.Revit;

using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.MVVMToolkit.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using global::PerformanceSeating.Seating.Revit;

using RevitProjectSettings = global::PerformanceSeating.Seating.Revit.RevitProjectSettings;

public class RowReference
{
    public RowReferenceCurve ReferenceCurve { get; private set; }

    public ModelCurve Curve => ReferenceCurve.Curve;

    public FocusPoint FocusPoint { get; set; }

    /// <summary>
    /// Alignment through HREndPoint are computed properties, so each read re-queries the curve,
    /// line style and FocusPoint, and changing FocusPoint changes them all at once.
    /// </summary>
    public RowAlignment Alignment => GetRowAlignment();

    public XYZ ReferencePoint => GetReferencePoint();

    public double FocusDistance => GetFocusDistance();

    public RowOrientation Orientation => GetRowOrientation();

    public XYZ HLEndPoint => GetHLEndPoint();

    public XYZ HREndPoint => GetHREndPoint();

    public PlanArea PlanArea { get; private set; }

    public RowIdentifier RowIdentifier { get; private set; }

    public string UniqueId => Curve.UniqueId;

    /// <summary>
    /// Builds a reference for a known focus point, writes that focus point to the element's schema
    /// data when it is not null, then reads the stored plan area and row identifier back.
    /// </summary>
    public RowReference(ModelCurve curve, FocusPoint fp)
    {
        // Curve and focus point are assigned first because each schema helper below receives this
        // instance.
        ReferenceCurve = new RowReferenceCurve(curve);
        FocusPoint = fp;

        SetFocusPointInSchema();
        PlanArea = GetPlanAreaFromSchema();
        RowIdentifier = GetRowNumberFromSchema();
    }

    /// <summary>
    /// Used by document scans; unlike the public constructor it writes nothing to the schema, and
    /// callers fill FocusPoint afterwards from stored data.
    /// </summary>
    private RowReference(ModelCurve curve)
    {
        ReferenceCurve = new RowReferenceCurve(curve);

        //  Null focus point but used for row reference selection
        FocusPoint = null;

        PlanArea = GetPlanAreaFromSchema();
        RowIdentifier = GetRowNumberFromSchema();
    }

    /// <summary>
    /// Returns the chosen lines as references tied to fp, or null when the pre-selection holds no
    /// valid line or the pick is cancelled. The first chosen element failing ValidateRowReference
    /// throws InvalidReferenceLineException with its id; references built before it are not
    /// returned, though their focus points were already written.
    /// </summary>
    public static IList<RowReference> UserSelectRowReferences(UIDocument uidoc, FocusPoint fp)
    {
        IList<Element> rowElements = [];
        IList<RowReference> rowReferences = [];

        try
        {
            //  Check if user has pre-selected row references
            uidoc.Selection.GetElementIds();
            rowElements = ReturnUserPreSelectedRowElements(uidoc);
            // Null means a selection existed but held no valid line, and an error dialog has
            // already been shown.
            if (rowElements == null)
            {
                return null;
            }

            //  Ask user to select row references
            if (rowElements.Count == 0)
            {
                rowElements = UserSelectRowElements(uidoc);
                if (rowElements == null)
                {
                    return null;
                }
            }

            //  Return Row Elements as Row Reference Curves
            foreach (Element e in rowElements)
            {
                // Pre-selected elements already passed IsValidReferenceLine, so for them this
                // mainly rejects unbound curves.
                if (ValidateRowReference(e))
                {
                    rowReferences.Add(new RowReference(e as ModelCurve, fp));
                }
                else
                {
                    // ERROR: Occurred during row element selection
                    throw new InvalidReferenceLineException(e.Id.ToString());
                }
            }
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
            // PickObjects raises this when the user cancels the pick, which is reported as null
            // rather than an error.
            return null;
        }
        catch (InvalidReferenceLineException)
        {
            throw;
        }

        return rowReferences;
    }

    /// <summary>
    /// Finds the document line with this UniqueId and loads its focus point from the schema;
    /// returns null when none matches and logs when no focus point can be read.
    /// </summary>
    public static RowReference GetRowReference(Document doc, string uniqueId)
    {
        var rr = GetRowReferencesFromDocument(doc).FirstOrDefault(x => x.UniqueId == uniqueId);

        if (rr is not null)
        {
            rr.FocusPoint = RowReferenceSchema.GetFocusPointFromRowReference(rr);
            if (rr.FocusPoint is null)
            {
                string caller = nameof(RowReference) + "." + nameof(GetRowReference);
                LogCommands.LogVerbose(caller,
                    $"WARNING: FocusPoint is null after schema read for curve {rr.Curve?.UniqueId} " +
                    $"(RowIdentifier='{rr.RowIdentifier?.Description ?? "none"}')");
            }
        }

        return rr;
    }

    /// <summary>
    /// Returns references whose stored row identifier has the same Id, with focus points loaded;
    /// unlike the other lookups it returns null rather than an empty list when nothing matches.
    /// </summary>
    public static IList<RowReference> GetRowReferences(Document doc, RowIdentifier id)
    {
        IList<RowReference> rowReferences = GetRowReferencesFromDocument(doc)
            .Where(x => x.RowIdentifier is not null)
            .Where(x => x.RowIdentifier.Id == id.Id)
            .ToList();

        if (rowReferences.Count() == 0)
        {
            return null;
        }

        foreach (RowReference rr in rowReferences)
        {
            rr.FocusPoint = RowReferenceSchema.GetFocusPointFromRowReference(rr);
        }

        return rowReferences;
    }

    /// <summary>
    /// Loads every reference line in the document, then fills each focus point from the schema,
    /// logging each line whose focus point comes back null.
    /// </summary>
    public static IList<RowReference> GetRowReferences(Document doc)
    {
        var rowReferences = GetRowReferencesFromDocument(doc);

        foreach (RowReference rr in rowReferences)
        {
            rr.FocusPoint = RowReferenceSchema.GetFocusPointFromRowReference(rr);
            if (rr.FocusPoint is null)
            {
                string caller = nameof(RowReference) + "." + nameof(GetRowReferences);
                LogCommands.LogVerbose(caller,
                    $"WARNING: FocusPoint is null after schema read for curve {rr.Curve?.UniqueId} " +
                    $"(RowIdentifier='{rr.RowIdentifier?.Description ?? "none"}')");
            }
        }

        return rowReferences;
    }

    /// <summary>
    /// Filters GetRowReferences by plan area Id, so results carry loaded focus points; lines with
    /// no stored plan area are skipped.
    /// </summary>
    public static IList<RowReference> GetRowReferencesByPlanArea(Document doc, PlanArea planArea)
    {
        var rowReferences = GetRowReferences(doc);

        IList<RowReference> planRowReferences = rowReferences
            .Where(x => x.PlanArea is not null).ToList()
            .Where(y => y.PlanArea.Id == planArea.Id).ToList();

        return planRowReferences;
    }

    /// <summary>
    /// Rewrites the given plan area onto every reference already tagged with the same plan area Id;
    /// a null plan area does nothing, and failed writes are ignored.
    /// </summary>
    public static void UpdateRowReferencesPlanArea(PlanArea planArea, Document doc)
    {
        if (planArea is null)
        {
            return;
        }

        IList<RowReference> planAreaRowReferences = GetRowReferencesByPlanArea(doc, planArea);

        foreach (RowReference rowRef in planAreaRowReferences)
        {
            rowRef.AddPlanArea(planArea);
        }
    }

    /// <summary>
    /// The in-memory PlanArea is replaced before the schema write, so it stays changed even when
    /// the write fails and false is returned.
    /// </summary>
    public bool AddPlanArea(PlanArea planArea)
    {
        this.PlanArea = planArea;

        if (RowReferenceSchema.AddPlanAreaToRowReference(this, planArea))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same pattern as AddPlanArea: the property is set first, and the return value reports only
    /// the schema write.
    /// </summary>
    public bool AddRowIdentifier(RowIdentifier rowIdentifier)
    {
        this.RowIdentifier = rowIdentifier;

        if (RowReferenceSchema.AddRowIdentifierToRowReference(this, rowIdentifier))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Accepts only a valid row reference line whose geometry curve is bound; any exception, such
    /// as the cast failing for a non-curve element, yields false.
    /// </summary>
    public static bool ValidateRowReference(Element e)
    {
        try
        {
            // Validate that this is a valid Reference Line for Performance Seating
            if (!IsValidReferenceLine(e)) { return false; }

            // Check that the image line is bound
            if (!((CurveElement)e).GeometryCurve.IsBound) { return false; }

            // Return active curve element
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// True only for elements in the Lines category named Model Lines whose line style equals the
    /// configured center or end style name; elements without a category are rejected.
    /// </summary>
    internal static bool IsValidReferenceLine(Element e)
    {
        if (e.Category is not null)
        {
            //If it is a model line with valid style return true
            if (e.Category.Id.Value.Equals((int)BuiltInCategory.OST_Lines))
            {
                string lineStyle = e.get_Parameter(BuiltInParameter.BUILDING_CURVE_GSTYLE).AsValueString();
                if (e.Name == "Model Lines" &&
                    (lineStyle == RevitProjectSettings.Instance.LineStyleCenterName
                    || lineStyle == RevitProjectSettings.Instance.LineStyleEndName))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns null for a null document, otherwise one reference per valid line, built without
    /// focus points.
    /// </summary>
    static ObservableCollection<RowReference> GetRowReferencesFromDocument(Document doc)
    {
        if (doc is not null)
        {
            IList<ModelCurve> rowRefCurves = RowReferenceCurveDocumentFilter(doc);
            var rowRefs = new ObservableCollection<RowReference>();

            foreach (var curve in rowRefCurves)
            {
                rowRefs.Add(new RowReference(curve));
            }
            return rowRefs;
        }

        return null;
    }

    static IList<ModelCurve> RowReferenceCurveDocumentFilter(Document doc)
    {
        if (doc is not null)
        {
            var docCurves = new FilteredElementCollector(doc)
                .OfClass(typeof(CurveElement))
                .Cast<CurveElement>()
                .Where(x => IsValidReferenceLine(x)).Cast<ModelCurve>();
            return docCurves.ToList();
        }

        return null;
    }

    /// <summary>
    /// The configured end style maps to End; the center style and any other style give Center.
    /// </summary>
    RowAlignment GetRowAlignment()
    {
        var lineStyle = Curve.LineStyle.Name;

        if (lineStyle == RevitProjectSettings.Instance.LineStyleCenterName)
        {
            return RowAlignment.Center;
        }
        else if (lineStyle == RevitProjectSettings.Instance.LineStyleEndName)
        {
            return RowAlignment.End;
        }

        return RowAlignment.Center;
    }

    /// <summary>
    /// Center rows use the approximate curve midpoint, end rows the end point nearest the focus
    /// point; without a focus point there is no reference point.
    /// </summary>
    XYZ GetReferencePoint()
    {
        // If Focus Point is null a reference point is a null value
        if (FocusPoint is null)
        {
            return null;
        }

        if (Alignment == RowAlignment.Center)
        {
            return PlanCommands.GetApproximateMidPoint(Curve.GeometryCurve, out _);
        }
        else
        {
            return GetClosestEndPoint();
        }
    }

    /// <summary>
    /// The strict comparison sends ties to the second end point. With the focus point at the origin
    /// and ends at (3,0,0) and (5,0,0), it returns (3,0,0).
    /// </summary>
    XYZ GetClosestEndPoint()
    {
        XYZ endPoint0 = Curve.GeometryCurve.GetEndPoint(0);
        XYZ endPoint1 = Curve.GeometryCurve.GetEndPoint(1);

        XYZ location = FocusPoint.Location;

        if (location.DistanceTo(endPoint0) < location.DistanceTo(endPoint1))
        {
            return endPoint0;
        }

        return endPoint1;
    }

    RowOrientation GetRowOrientation()
    {
        // Center-aligned rows never get HouseLeft or HouseRight, so their HL and HR end points always
        // come from the angle rule further down.
        if (Alignment == RowAlignment.Center)
        {
            return RowOrientation.Center;
        }
        else if (FocusPoint is null)
        {
            return RowOrientation.Center;
        }

        // Both vectors start at the end nearest the focus point: one points back to the focus
        // point, the other along the row to its far end.
        Curve curve = Curve.GeometryCurve;
        XYZ endPoint1 = curve.GetEndPoint(0);
        XYZ endPoint2 = curve.GetEndPoint(1);
        XYZ closestPoint = PlanCommands.GetClosestPoint(FocusPoint.Location, endPoint1, endPoint2);
        XYZ furthestPoint = PlanCommands.GetFurthestPoint(FocusPoint.Location, endPoint1, endPoint2);
        XYZ vectorClosestPointToFP = FocusPoint.Location - closestPoint;
        XYZ vectorClosestPointToFurthestPoint = furthestPoint - closestPoint;

        // AngleOnPlaneTo measures counter-clockwise about Z in the range 0 to 2π. At π or more,
        // the far end lies clockwise of the direction to the focus point, and the row is treated
        // as a house-right row. For example, 3π/2 gives HouseRight and π/2 gives HouseLeft.
        if (vectorClosestPointToFP.AngleOnPlaneTo(vectorClosestPointToFurthestPoint, XYZ.BasisZ) >= Math.PI)
        {
            return RowOrientation.HouseRight;
        }

        return RowOrientation.HouseLeft;
    }

    /// <summary>
    /// Returns null without a focus point; the closing zero vector is reached only if Orientation
    /// matches none of the three handled values.
    /// </summary>
    XYZ GetHLEndPoint()
    {
        if (FocusPoint is null)
        {
            return null;
        }

        Curve curve = Curve.GeometryCurve;
        XYZ endPoint1 = curve.GetEndPoint(0);
        XYZ endPoint2 = curve.GetEndPoint(1);

        // HL and HR are mirror images: HouseLeft puts HL at the far end and HR at the near end, and
        // HouseRight swaps them. For center rows, an angle below π gives HL the first end point,
        // and HR then takes the other one.
        if (Orientation == RowOrientation.HouseLeft)
        {
            return PlanCommands.GetFurthestPoint(FocusPoint.Location, endPoint1, endPoint2);
        }
        else if (Orientation == RowOrientation.HouseRight)
        {
            return PlanCommands.GetClosestPoint(FocusPoint.Location, endPoint1, endPoint2);
        }
        else if (Orientation == RowOrientation.Center)
        {
            var angle = PlanCommands.GetAngleFromReferenceVector(FocusPoint.Location, endPoint1, endPoint2);
            if (angle < Math.PI)
            {
                return endPoint1;
            }

            return endPoint2;
        }

        // Just so the code doesn't blow up
        return new XYZ(0, 0, 0);
    }

    /// <summary>
    /// Mirrors GetHLEndPoint branch for branch, swapping nearest and furthest and flipping the
    /// angle test.
    /// </summary>
    XYZ GetHREndPoint()
    {
        if (FocusPoint is null)
        {
            return null;
        }

        Curve curve = Curve.GeometryCurve;
        XYZ endPoint1 = curve.GetEndPoint(0);
        XYZ endPoint2 = curve.GetEndPoint(1);

        // If row orientation is not determined (i.e., Center row)
        // The rule is to set the HR End Point to
        // the Point that creats the smaller angle between the center point,
        // the focus point and the line end  point.
        if (Orientation == RowOrientation.HouseLeft)
        {
            return PlanCommands.GetClosestPoint(FocusPoint.Location, endPoint1, endPoint2);
        }
        else if (Orientation == RowOrientation.HouseRight)
        {
            return PlanCommands.GetFurthestPoint(FocusPoint.Location, endPoint1, endPoint2);
        }
        else if (Orientation == RowOrientation.Center)
        {
            // The complement of the HL test: an angle at or above π gives HR the first end point,
            // below π the second.
            var angle = PlanCommands.GetAngleFromReferenceVector(FocusPoint.Location, endPoint1, endPoint2);
            if (angle >= Math.PI)
            {
                return endPoint1;
            }

            return endPoint2;
        }

        // Just so the code doesn't blow up
        return new XYZ(0, 0, 0);
    }

    /// <summary>
    /// Distance from the focus point to ReferencePoint, or 0 when either is missing. For example, a
    /// focus point at the origin and an end-aligned row from (3,4,0) to (6,8,0) give reference
    /// point (3,4,0) and distance 5.
    /// </summary>
    double GetFocusDistance()
    {
        if (FocusPoint is not null && ReferencePoint is not null)
        {
            return FocusPoint.Location.DistanceTo(ReferencePoint);
        }

        return 0;
    }

    /// <summary>
    /// Any exception from the schema read is swallowed and reported as a null plan area.
    /// </summary>
    PlanArea GetPlanAreaFromSchema()
    {
        try
        {
            return RowReferenceSchema.GetPlanAreaFromRowReference(this);
        }
        catch
        {
            return null;
        }
    }

    RowIdentifier GetRowNumberFromSchema()
    {
        try { return RowReferenceSchema.GetRowNumberFromRowReference(this); }
        catch { return null; }
    }

    /// <summary>
    /// Writes only when a focus point is set, so construction without one leaves stored data
    /// untouched.
    /// </summary>
    void SetFocusPointInSchema()
    {
        if (FocusPoint != null)
        {
            RowReferenceSchema.AddFocusPointToRowReference(this);
        }
    }

    /// <summary>
    /// Returns an empty list when nothing is selected, and null after an error dialog when the
    /// selection holds no valid line. Otherwise it returns just the valid lines, silently dropping
    /// other selected elements.
    /// </summary>
    static IList<Element> ReturnUserPreSelectedRowElements(UIDocument uidoc)
    {
        List<Element> rowElements = [];

        ICollection<ElementId> idSelection = uidoc.Selection.GetElementIds();

        if (idSelection.Count() <= 0)
        {
            return rowElements;
        }

        rowElements.AddRange(idSelection
            .Select(eleId => uidoc.Document.GetElement(eleId))
            .Where(element => IsValidReferenceLine(element)));

        // If user selection did not contain any row referece lines return null
        if (rowElements.Count() == 0)
        {
            _ = DialogOk.Show("Invalid Selection",
                "Selection Error",
                MVVMToolkit.Dialogs.DialogImage.Stop);
            return null;
        }

        return rowElements;
    }

    /// <summary>
    /// The user picks several elements through RowReferenceSelectionFilter; cancelling throws
    /// OperationCanceledException, which the caller turns into null.
    /// </summary>
    static IList<Element> UserSelectRowElements(UIDocument uidoc)
    {
        List<Element> elements = [];

        RowReferenceSelectionFilter selectionFilter = new ();

        IList<Reference> pickedObjects = uidoc.Selection.PickObjects(ObjectType.Element, selectionFilter);

        if (pickedObjects is not null)
        {
            // Add each picked reference object to the list
            elements.AddRange(pickedObjects.Select(pickedObject => uidoc.Document.GetElement(pickedObject)));

            return elements;
        }

        return null;
    }
}
