/*
 * Wraps one Revit family instance that acts as a focus point, reading its name from an instance
 * parameter, its insertion point and its colour type. The static helpers collect the generic-model
 * instances that pass the focus-point checks and wrap each one, so the name, unique-id and
 * distinctness lookups re-read the document on every call. Venue is resolved through the venue and
 * focus-point schemas each time it is read. GetFocusPoint(name, doc) fills an existing object in
 * place, and shows a dialog then throws when zero or several instances carry that name.
 */
using System.Collections.ObjectModel;

using ELDALIA.MVVMToolkit.Dialogs;
using Autodesk.Revit.DB;
using ELDALIA.PBRevitUtils.Families;
using ELDALIA.PBRevitUtils.Exceptions;

namespace ELDALIA.PerformanceSeating.Seating.Revit;

public class FocusPoint
{
    public FamilyInstance Family { get; private set; }
    public string Name { get; private set; }
    public XYZ Location { get; private set; }
    public FocusPointFamilyType FamilyType { get; private set; }
    /// <summary>
    /// Recomputed on every read, so it reflects the current schema data rather than a cached value.
    /// </summary>
    public Venue Venue => GetVenueFromSchema();
    /// <summary>
    /// Reads through Family, so it needs a focus point built from an instance, not the
    /// parameterless or placeholder one.
    /// </summary>
    public string UniqueId => Family.UniqueId;
    public bool IsEnabled { get; private set; }

    public FocusPoint()
    {
    }

    public FocusPoint(FamilyInstance fi)
    {
        // With no instance every property keeps its default, including IsEnabled as false.
        if (fi is null)
            return;

        Family = fi;
        // Instances coming from the document filter always have this parameter, because the filter
        // rejects instances without it.
        Name = fi.GetInstanceParameter(RevitSystemSettings.FocusPointNameGuid).AsString();
        // Null when the instance is not placed by a single point.
        Location = (fi.Location as LocationPoint)?.Point;
        // Throws ArgumentException when the type name is not one of the colour names.
        FamilyType = new FocusPointFamilyType(fi.Symbol);
        IsEnabled = true;
    }
    
    #region Methods
    /// <summary>
    /// Admits only instances whose type name is a colour, whose family name is the default
    /// focus-point name and which carry the name parameter; a null document gives null.
    /// </summary>
    private static IList<FamilyInstance> FocusPointInstanceDocumentFilter(Document doc)
    {
        return doc is not null
            ? new FilteredElementCollector(doc)
                .OfClass(typeof(FamilyInstance))
                .OfCategory(BuiltInCategory.OST_GenericModel)
                .Cast<FamilyInstance>()
                .Where(FocusPointFamilyType.IsValidFocusPointFamily)
                .ToList()
            : null;
    }
    /// <summary>
    /// Any exception, including one from a missing Family, turns into a null venue.
    /// </summary>
    private Venue GetVenueFromSchema()
    {
        try
        {
            return VenueSchema.GetVenueFromDocument(Family.Document, FocusPointSchema.GetVenueIdFromFocusPoint(this));
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Populates this focus point from the focus point family "name" parameter value
    /// </summary>
    /// <exception cref="FocusPointNotFoundException"></exception>
    /// <exception cref="FocusPointNameException"></exception>
    public bool GetFocusPoint(string fpName, Document doc)
    {
        // The document must not be null, since the collector returns null for it and the LINQ call
        // on null throws.
        var matches = GetFocusPointsFromDocument(doc).Where(f => f.Name == fpName).ToList();
        string title = "Focus Point Error";

        if (!matches.Any())
        {
            // The dialog is shown before throwing so the user sees the reason even if the caller
            // only catches the exception.
            DialogOk.Show("No Valid Focus Point Found.", title, DialogImage.Information);
            throw new FocusPointNotFoundException();
        }

        if (matches.Count() > 1)
        {
            DialogOk.Show(
                "There are multiple focus points with the same name.  Each focus point must have a distinct name associated with it.",
                title,
                DialogImage.Information);
            throw new FocusPointNameException("Multiple Focus Points With Same Name Found");
        }

        // Exactly one match here; IsEnabled is left as it was on this object.
        var focusPoint = matches.First();
        Name = focusPoint.Name;
        Family = focusPoint.Family;
        FamilyType = focusPoint.FamilyType;
        Location = focusPoint.Location;

        return true;
    }
    /// <summary>
    /// Builds a fresh collection on each call; null document gives null.
    /// </summary>
    public static ObservableCollection<FocusPoint> GetFocusPointsFromDocument(Document doc)
    {
        if (doc is null)
            return null;

        var fis = FocusPointInstanceDocumentFilter(doc);
        var values = new ObservableCollection<FocusPoint>();
        foreach (var fi in fis)
        {
            values.Add(new FocusPoint(fi));
        }

        return values;
    }
    public static FocusPoint GetFocusPoint(Document doc, string uniqueId)
    {
        // Null when no focus point has that unique id.
        return GetFocusPointsFromDocument(doc)
            .FirstOrDefault(x => x.UniqueId == uniqueId);
    }
    public static bool NameInDocumentIsDistinct(Document doc)
    {
        var names = GetFocusPointsFromDocument(doc)
            .Select(x => x.Name)
            .ToList();
        // Names A, B, A give 3 against 2 distinct, so false; two null names also count as
        // duplicates.
        return names.Count() == names.Distinct().Count();
    }
    public static bool NameInDocumentIsDistinct(FocusPoint fp)
    {
        // Uses the document of the given focus point's family, so fp must wrap an instance.
        var names = GetFocusPointsFromDocument(fp.Family.Document)
            .Select(x => x.Name)
            .ToList();
        return names.Count() == names.Distinct().Count();
    }
    public static FocusPoint GetInvalidFocusPoint()
    {
        // Placeholder entry for when no focus point exists: disabled and with no Family behind it.
        return new FocusPoint()
        {
            IsEnabled = false, 
            Name = "[No Valid Focus Points]"
        };
    }
    #endregion
}
