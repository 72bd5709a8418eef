/*
 * Represents a placed seat instance tied to its row reference, and places new seats in the model
 * from a RevitSeat description. InsertSeatFamilyElement activates the symbol if needed, then
 * either creates the instance with a facing vector or creates it unrotated and turns it with
 * RotateElement. It stores data through SeatSchema and writes the venue, plan-area, row and
 * seat-number descriptions into shared instance parameters. RotateElement keeps a static cache of
 * the hand orientation Revit gives a family on a given plane, so the regenerate needed to measure
 * it runs once per family and plane. Lookups read instances back through SeatSchema and filter
 * them by plan area, venue or row to refresh those parameters.
 */
using ELDALIA.PBUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using ELDALIA.PBRevitUtils.Families;
using ELDALIA.PBRevitUtils.Exceptions;
using ELDALIA.PBUtils.PBLogger;

#region SeatFamilyElement

namespace ELDALIA.PerformanceSeating.Seating.Revit;
/// <summary>
/// SeatFamilyElement is the bridge from the Model-Elements to the Document Model.
/// </summary>
public class SeatFamilyElement
{
    /// <summary>
    /// The Revit instance this object wraps; Symbol reads its type from it on each access.
    /// </summary>
    public FamilyInstance FamilyInstance { get;  }
    public FamilySymbol Symbol
    {
        get
        {
            return FamilyInstance.Symbol;
        }
    }
    /// <summary>
    /// Source of FocusPoint, PlanArea and Venue. Those properties and the Add...ToFamily methods
    /// dereference it directly, so it must be set.
    /// </summary>
    public RowReference? RowReference { get; }
    public FocusPoint? FocusPoint
    {
        get
        {
            return RowReference.FocusPoint;
        }
    }

    /// <summary>
    /// Up to three seat numbers. Only SeatNumber is required when parameters are written; the other
    /// two are written only when set and the family has the matching parameter.
    /// </summary>
    public SeatNumber? SeatNumber { get; set; } = null;
    public SeatNumber? SeatNumber2 { get; set; } = null;
    public SeatNumber? SeatNumber3 { get; set; } = null;
    /// <summary>
    /// Plan area of the row reference
    /// </summary>
    public PlanArea PlanArea { get => RowReference.PlanArea; }
    /// <summary>
    /// Venue of the plan area
    /// </summary>
    public Venue Venue { get => PlanArea?.Venue; }
    public SeatFamilyElement(FamilyInstance fi, RowReference rowReference)
    {
        FamilyInstance = fi;
        RowReference = rowReference;
    }
    /// <summary>
    /// Creates a seat family element from the PerformanceSeating.Seating.Revit.RevitSeat provided. 
    /// </summary>
    /// <param name="seat"></param>
    /// <returns></returns>
    public static SeatFamilyElement? InsertSeatFamilyElement(global::PerformanceSeating.Seating.Revit.RevitSeat seat)
    {
        // Returns null, creating nothing, when the section has no work plane, the seat type has no
        // symbol, or the row reference has no focus point.
        if (seat.SectionGeometry.WorkPlane == null || seat.SeatFamilyType.Family == null)  return null;
        if (seat.SectionGeometry.ReferenceObject.FocusPoint == null) return null;
        
        
        Document doc = seat.SeatFamilyType.Family.Document;
        FamilySymbol fs = seat.SeatFamilyType.Family;
        // Revit requires an inactive symbol to be activated before it is placed; the regenerate
        // makes the activation take effect before NewFamilyInstance runs.
        if (!fs.IsActive)
        { 
            fs.Activate();
            doc.Regenerate();
        }
        SeatFamilyElement familyElement;
        RowReference reference = seat.SectionGeometry.ReferenceObject;
        Plane plane = seat.SectionGeometry.WorkPlane.GetPlane();
        // A setting chooses between two placement modes: false places the seat unrotated and
        // rotates it afterwards, while true passes a facing vector at creation.
        if (RevitSystemSettings.UseFamilyInsertRotation == false)
        {
            familyElement = new SeatFamilyElement(
            CreateSeatFamilyInstance(
                seat.SeatGeometry.InsertionPoint, 
                fs, 
                seat.SectionGeometry.WorkPlane
            ), reference);
        }
        else
        {
            XYZ insertionPoint = seat.SeatGeometry.InsertionPoint;
            double cwRotation = seat.SeatGeometry.Rotation;
            Plane sketchPlane = seat.SeatGeometry.RowReference.Curve
                .SketchPlane.GetPlane();
           
            // Angle from world X to the sketch plane's X axis, measured around the plane normal;
            // subtracting it turns the seat rotation into an angle within the plane's own axes.
            // Example: rotation 90° on a plane whose X axis is world Y (offset 90°) gives 0°, so
            // the vector is the plane's X axis, which is world Y.
            double rotationOffset = XYZ.BasisX.AngleOnPlaneTo(
                sketchPlane.XVec, sketchPlane.Normal);
            
            double adjustedAngle = cwRotation - rotationOffset;
            
            // Unit direction built from the plane's X and Y axes, passed to NewFamilyInstance as
            // the reference direction.
            XYZ adjustedVector = sketchPlane.XVec * Math.Cos(adjustedAngle) + 
                                 sketchPlane.YVec * Math.Sin(adjustedAngle);

            familyElement = new SeatFamilyElement(
                CreateSeatFamilyInstance(insertionPoint, fs, 
                    seat.SectionGeometry.WorkPlane, adjustedVector), reference);
        }
        
        // Seat numbers are copied before the schema and parameter writes, because those writes
        // read them.
        if (seat.SeatNumber != null) familyElement.SeatNumber = seat.SeatNumber;
        if (seat.SeatNumber2 != null) familyElement.SeatNumber2 = seat.SeatNumber2;
        if (seat.SeatNumber3 != null) familyElement.SeatNumber3 = seat.SeatNumber3;

        // Schema data is written first, then parameters. AddLocationDataToFamily throws if the
        // plan area, venue, row identifier or seat number is missing, and by then the instance
        // already exists.
        SeatSchema.AddDataToSeatElement(familyElement); 
        familyElement.AddLocationDataToFamily();
        
        // When UseFamilyInsertRotation=false, rotate after insertion
        if (RevitSystemSettings.UseFamilyInsertRotation == false)
        {
            RotateElement(familyElement, seat.SeatGeometry);
        }
        
        CurveElement ce = seat.SeatGeometry.RowReference.Curve;
        // When the row curve's sketch plane normal points downward (negative Z), the instance's
        // work plane is flipped.
        if (ce.SketchPlane.GetPlane().Normal.Z < 0)
        {
            familyElement.FamilyInstance.IsWorkPlaneFlipped = true;
        }

        return familyElement;
    }
    /// <summary>
    /// <para>Rotate the family based on the insertion point and the rotation. The rotate operation may
    /// produce differing rotations based on the plane in which the element was created relative to
    /// the FamilyInstance.HandOrientation</para>
    /// </summary>
    /// <param name="seatElement">SeatFamilyInstance to rotate</param>
    /// <param name="geometry">Seat geometry details including sketchplane and position</param>
    public static void RotateElement(
        SeatFamilyElement seatElement,
        global::PerformanceSeating.Seating.Revit.SeatPlanGeometry geometry)
    {
        FamilyInstance fi = seatElement.FamilyInstance;
        Location fiLocation = fi.Location;
        Document doc = fi.Document;
        
        XYZ insertionPoint = geometry.InsertionPoint;
        double desiredRotation = geometry.Rotation;
        Plane sketchPlane = geometry.RowReference.Curve.SketchPlane.GetPlane();
        XYZ planeNormal = sketchPlane.Normal;
        
        // Cache key based on family type + plane normal + plane X-vector
        string cacheKey = $"{fi.Symbol.FamilyName}|{planeNormal.X:F2},{planeNormal.Y:F2},{planeNormal.Z:F2}|{sketchPlane.XVec.X:F2},{sketchPlane.XVec.Y:F2},{sketchPlane.XVec.Z:F2}";
        
        double currentHandOrientation;
        
        // The cache key rounds the normal and X axis to two decimals, so planes that differ by
        // less than that share one measured orientation.
        if (_placementOrientationCache.TryGetValue(cacheKey, out double cachedOrientation))
        {
            currentHandOrientation = cachedOrientation;
        }
        else
        {
            // Regenerates so that HandOrientation reflects the instance as placed on its plane;
            // this is the costly step that the cache skips on later calls with the same key.
            doc.Regenerate();
            
            // DETECT: HandOrientation is X-vector after Revit rotates element to match plane
            XYZ handOrientation = fi.HandOrientation;
            // Current angle = angle from X-axis to HandOrientation in sketch plane
            currentHandOrientation = XYZ.BasisX.AngleOnPlaneTo(handOrientation, planeNormal);
            
            _placementOrientationCache[cacheKey] = currentHandOrientation;
            
            ELDALIA.PBUtils.PBLogger.LogCommands.LogVerbose("SeatFamilyElement.RotateElement", 
                $"DETECTED orientation for [{cacheKey}]: " +
                $"HandOrientation=({handOrientation.X:F3},{handOrientation.Y:F3},{handOrientation.Z:F3}), " +
                $"CurrentAngle={currentHandOrientation * 180.0 / Math.PI:F2}deg");
        }

        // TO ROTATE: additionalAngle = desiredRotation - currentHandOrientation
        // Because: finalOrientation = currentHandOrientation + additionalAngle = desiredRotation ✓
        double additionalAngle = desiredRotation - currentHandOrientation;
        
        // The axis runs from the insertion point one unit along the plane normal, so the turn
        // stays within the sketch plane. Example: a desired rotation of 90° with a measured 30°
        // turns the instance a further 60°.
        XYZ rotationAxisEnd = new XYZ(
            insertionPoint.X + planeNormal.X,
            insertionPoint.Y + planeNormal.Y,
            insertionPoint.Z + planeNormal.Z);
        
        Line rotationAxis = Line.CreateBound(insertionPoint, rotationAxisEnd);
        fiLocation.Rotate(rotationAxis, additionalAngle);
    }
    
    /// <summary>
    /// Clears the cache. Call when loading new family definitions or if behavior changes.
    /// </summary>
    public static void ClearPlacementOrientationCache()
    {
        _placementOrientationCache.Clear();
    }
    
    /// <summary>
    /// Cache key: family name, plane normal and plane X-vector. 
    /// Value: Detected HandOrientation angle around the plane normal (to avoid repeated doc.Regenerate() calls)
    /// </summary>
    
    private static readonly Dictionary<string, double> _placementOrientationCache = new();
    /// <summary>
    /// Retrieves a list of FamilyInstances from the current document that match valid seat family criteria. 
    /// All data is retrieved from Extensible Data Storage. 
    /// </summary>
    /// <param name="doc">Current Document</param>
    /// <returns></returns>
    public static IList<SeatFamilyElement>? GetSeatFamilyElementsFromDocument(Document doc)
    {
        // Returns null only for a null doc; when nothing matches, it returns an empty list without
        // calling SeatSchema.
        IList<FamilyInstance> instances = SeatFamilyElementDocumentFilter(doc);
        if (instances == null) return null;
        
        return instances.Count == 0 ? [] : SeatSchema.GetSeatElementData(instances);
    }

    public static IList<SeatFamilyElement>? GetSeatFamilyElementsFromDocument(Document doc, PlanArea planArea)
    {
        IList<SeatFamilyElement>? seats = GetSeatFamilyElementsFromDocument(doc);

        if (seats != null)
            if (seats.Count != 0)
            {
                // Matches by plan area ID, so seats whose plan area is null are dropped.
                seats = seats.Where(x => x.PlanArea?.Id == planArea.Id).ToList();
            }

        return seats;
    }

    public static SeatFamilyElement? GetSeatFamilyElementDataFromSchema(FamilyInstance fi)
    {
        return SeatSchema.GetSeatElementData(fi);
    }
    public static void UpdateSeatFamilyVenueParameters(Venue venue, Document doc)
    {
        IList<SeatFamilyElement>? elements = SeatFamilyElement.GetSeatFamilyElementsFromDocument(doc);
        
        // Rewrites the venue parameter on each seat whose venue ID matches the given venue.
        if (elements == null) return;

        // Add Venue Data to all seat families with the same venue id.
        foreach (SeatFamilyElement sfe in elements.Where(x => x.Venue?.Id == venue.Id).ToList())
        {
            sfe.AddVenueToFamily();
        }
    }
    public static void UpdateSeatFamilyPlanAreaParameters(PlanArea planArea, Document doc)
    {
        // The result of GetSeatFamilyElementsFromDocument is used directly here, so doc must not
        // be null.
        foreach (SeatFamilyElement sfe in GetSeatFamilyElementsFromDocument(doc)
                     .Where(x => x.PlanArea?.Id == planArea.Id).ToList())
            {
                sfe.AddPlanAreaToFamily();
            }
        }

    public static void UpdateSeatFamilyRowIdentifierParameters(RowIdentifier rowId, Document doc)
    {
        // Matches seats by row identifier ID and rewrites their row parameter; every seat's
        // RowReference and RowIdentifier must be non-null for the comparison.
        foreach (SeatFamilyElement sfe in GetSeatFamilyElementsFromDocument(doc)
                     .Where(x => x.RowReference.RowIdentifier.Id == rowId.Id).ToList())
            {
                sfe.AddRowIdentifierToFamily();
            }
        }
    private static FamilyInstance CreateSeatFamilyInstance(XYZ ip, FamilySymbol fs, SketchPlane sp)
    { 
        // Places the instance on the sketch plane at ip with no direction, leaving its orientation
        // to Revit for RotateElement to correct.
        return fs.Document.Create.NewFamilyInstance(ip, fs, sp, StructuralType.NonStructural);
    }

    private static FamilyInstance CreateSeatFamilyInstance(XYZ ip, FamilySymbol fs, SketchPlane sp, XYZ vector)
    {
        // Same placement, but with a reference direction, for when rotation is applied at
        // creation.
        return fs.Document.Create.NewFamilyInstance(ip, fs, vector, sp, StructuralType.NonStructural);
    }
    
    private static IList<FamilyInstance>? SeatFamilyElementDocumentFilter(Document doc)
    {
        // Filters with the Element overload of IsValidSeatFamily before the cast, so only flagged
        // Generic Model instances are returned.
        if (doc != null)
            return new FilteredElementCollector(doc)
                .OfClass(typeof(FamilyInstance))
                .OfCategory(BuiltInCategory.OST_GenericModel)
                .Where(SeatFamily.IsValidSeatFamily)
                .Cast<FamilyInstance>()
                .ToList();
        else return null;
    }
    /// <summary>
    /// Writes the four parameter groups in order; the first missing value throws, and the later
    /// groups are then not written.
    /// </summary>
    private void AddLocationDataToFamily()
    {
        try
        {
            AddVenueToFamily();
            AddPlanAreaToFamily();
            AddRowIdentifierToFamily();
            AddSeatNumberToFamily();
            return;
        }
        catch
        {
            throw;
        }
    }
    internal void AddVenueToFamily()
    {
        // Looks up the instance parameter by shared GUID and sets it to the venue's description
        // text.
        Parameter? p = FamilyCommands.GetInstanceParameter(this.FamilyInstance, RevitSystemSettings.VenueGuid);
        if (this.RowReference.PlanArea == null ||  this.RowReference.PlanArea.Venue == null) 
            throw new NullParameterException(GetType() + ".AddVenueToFamily-PlanArea or Venue property is null");
        
        p.Set(this.RowReference.PlanArea.Venue.Description);
    }

    internal void AddPlanAreaToFamily()
    {
        Parameter? p = FamilyCommands.GetInstanceParameter(this.FamilyInstance, RevitSystemSettings.AreaNameGuid);
        if (this.RowReference.PlanArea == null) 
            throw new NullParameterException(GetType() + ".AddPlanAreaToFamily-PlanArea property is null");
        
        p.Set(this.RowReference.PlanArea.Description);
    }

    internal void AddRowIdentifierToFamily()
    {
        Parameter? p = FamilyCommands.GetInstanceParameter(this.FamilyInstance, RevitSystemSettings.RowIdentifierGuid);
        if (this.RowReference.RowIdentifier == null) 
            throw new NullParameterException(GetType() + ".AddRowIdentifierToFamily-Row Identifier property is null");
        
        p.Set(this.RowReference.RowIdentifier.Description);
    }

    private void AddSeatNumberToFamily()
    {
        // SeatNumber is required and its parameter is always set; the second and third numbers are
        // written only when both the value and the parameter exist.
        Parameter? p = FamilyCommands.GetInstanceParameter(this.FamilyInstance, RevitSystemSettings.SeatNumberGuid);
        Parameter? p2 = FamilyCommands.GetInstanceParameter(this.FamilyInstance, RevitSystemSettings.SeatNumber2Guid);
        Parameter? p3 = FamilyCommands.GetInstanceParameter(this.FamilyInstance, RevitSystemSettings.SeatNumber3Guid);
        if (this.SeatNumber == null) 
            throw new NullParameterException(GetType() + ".AddSeatNumberToFamily-Seat number property is null");
        
        p.Set(this.SeatNumber.Description);
        if (p2 != null && SeatNumber2 != null) p2.Set(this.SeatNumber2.Description);
        if (p3 != null && SeatNumber3 != null) p3.Set(this.SeatNumber3.Description);
    }
}
#endregion
