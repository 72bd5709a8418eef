/*
 * Each subclass fixes, through its constructor flag, whether the centre or the end line style is
 * used. Run takes both picks before anything is written. In one transaction it then makes sure the
 * line style exists, looks up its category, and builds a horizontal sketch plane through the first
 * point. Finally it creates the model line and gives it the category's projection style.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.PerformanceSeating.Seating.Revit;
using RevitProjectSettings = global::PerformanceSeating.Seating.Revit.RevitProjectSettings;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Draws a row reference: a model line between two points the user picks, level with the
    /// first, in the centre or end row reference line style of the project settings. The line
    /// style is made from the project settings when the project lacks it.
    /// </summary>
    public abstract class PlaceReferenceCommand : ToolCommand
    {
        /// <summary>
        /// True selects the centre style's name, colour, weight and category; false selects the end
        /// style's.
        /// </summary>
        private readonly bool _center;

        protected PlaceReferenceCommand(bool center)
        {
            _center = center;
        }

        protected override Result Run(UIDocument uiDoc)
        {
            Document doc = uiDoc.Document;
            // Both points are picked before the transaction starts, so nothing is written if
            // picking does not complete.
            XYZ start = uiDoc.Selection.PickPoint("Pick the start of the row reference");
            XYZ end = uiDoc.Selection.PickPoint("Pick the end of the row reference");
            RevitProjectSettings settings = RevitProjectSettings.Instance;

            using (Transaction trans = new Transaction(doc, "Place Row Reference"))
            {
                trans.Start();
                // This needs the open transaction, since it may add the category, and it runs
                // before the category lookup below.
                LineCommands.CreateLineCategory(_center ? settings.LineStyleCenterName : settings.LineStyleEndName,
                    _center ? settings.LineStyleCenterColor : settings.LineStyleEndColor,
                    _center ? settings.CenterLineStyleWeight : settings.EndLineStyleWeight,
                    settings.LineStyleType, doc);
                Category style = _center ? RowReferenceCurve.GetCenterReferenceCategory(doc) : RowReferenceCurve.GetEndReferenceCategory(doc);
                // The end point's Z is replaced by the start's so the line lies in this plane. For
                // example, start Z 10 and end (5, 3, 12) give an end of (5, 3, 10).
                SketchPlane plane = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, start));
                ModelCurve curve = doc.Create.NewModelCurve(Line.CreateBound(start, new XYZ(end.X, end.Y, start.Z)), plane);
                // The category's projection graphics style is what the model line takes as its
                // line style.
                curve.LineStyle = style.GetGraphicsStyle(GraphicsStyleType.Projection);
                trans.Commit();
            }

            return Result.Succeeded;
        }
    }

    public class PlaceReferenceCenterCommand : PlaceReferenceCommand
    {
        public PlaceReferenceCenterCommand() : base(true) { }

        /// <summary>
        /// Returns the full type name of the concrete command.
        /// </summary>
        public static string GetPath() => typeof(PlaceReferenceCenterCommand).FullName;
    }

    public class PlaceReferenceEndCommand : PlaceReferenceCommand
    {
        public PlaceReferenceEndCommand() : base(false) { }

        public static string GetPath() => typeof(PlaceReferenceEndCommand).FullName;
    }
}
