/*
 * Wraps a model line for RowReference, exposing its category and sketch plane, and uses
 * LineCommands to resolve the line-style subcategories for the project's configured center and end
 * row style names.
 */
namespace ELDALIA.PerformanceSeating.Seating.Revit;

using Autodesk.Revit.DB;

using PerformanceSeating.Seating.Revit;

using RevitProjectSettings = global::PerformanceSeating.Seating.Revit.RevitProjectSettings;
public class RowReferenceCurve(ModelCurve curve)
{
    public ModelCurve Curve { get; private set; } = curve;

    public Category SubCategory => Curve.Category;

    public SketchPlane HostPlane => Curve.SketchPlane;

    public static Category GetCenterReferenceCategory(Document doc) =>
        LineCommands.GetLineStyleSubCategory(RevitProjectSettings.Instance.LineStyleCenterName, doc);

    public static Category GetEndReferenceCategory(Document doc) =>
        LineCommands.GetLineStyleSubCategory(RevitProjectSettings.Instance.LineStyleEndName, doc);
}
