/*
 * Creates focus points of several colours through one shared routine: each subclass only fixes a
 * FocusPointTypeColor and exposes its full type name through GetPath. Run picks a point, then
 * inside one transaction finds or loads the focus point family, refuses an outdated family,
 * activates the colour's type and places one instance on a new horizontal sketch plane through the
 * picked point. Any failure rolls the whole transaction back and reports Result.Failed; after a
 * commit the project's readiness is tested again.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.PerformanceSeating.Seating.Revit;
using PerformanceSeating.Seating.Revit;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Places a focus point of the command's colour at a point the user picks, loading the focus
    /// point family from the add-in folders when the project lacks it. The focus point updater
    /// names the new point as the transaction commits.
    /// </summary>
    public abstract class CreateFocusPointCommand : ToolCommand
    {
        /// <summary>
        /// Set once by the subclass constructor; it chooses which family type the new instance
        /// uses.
        /// </summary>
        private readonly FocusPointTypeColor _color;

        protected CreateFocusPointCommand(FocusPointTypeColor color)
        {
            _color = color;
        }

        protected override Result Run(UIDocument uiDoc)
        {
            Document doc = uiDoc.Document;
            // The pick happens before the transaction starts, so no transaction is open while the
            // user is choosing.
            XYZ point = uiDoc.Selection.PickPoint("Pick the focus point location");

            using (Transaction trans = new Transaction(doc, "Create Focus Point"))
            {
                trans.Start();
                // Null when the project holds no focus point family; the default family file is
                // then searched for by name in the add-in folders.
                FocusPointFamily family = FocusPointFamily.GetFocusPointFamilyFromDocument(doc);
                if (family is null)
                {
                    string fileName = RevitSystemSettings.DefaultFocusPointFamilyName + RevitSystemSettings.FamExtension;
                    string folder = FileUtilities.GetFileLocationFromAddin(
                        RevitControlledApplication.GetCurrentApplication().ControlledApplication, fileName);
                    // An empty folder means no add-in folder holds the file; either failure rolls
                    // back, leaving the document as it was.
                    if (folder == string.Empty || !FocusPointFamily.LoadDefaultFocusPointFamily(folder, doc))
                    {
                        trans.RollBack();
                        DialogOk.Show($"The focus point family \"{fileName}\" could not be loaded.", "Focus Point Error", DialogImage.Error);
                        return Result.Failed;
                    }
                    // Read again so that family refers to the one just loaded.
                    family = FocusPointFamily.GetFocusPointFamilyFromDocument(doc);
                }

                // An existing family may be an older one; nothing is placed with it.
                if (!family.IsCurrentFocusPointFamily())
                {
                    trans.RollBack();
                    DialogOk.Show("The focus point family in this project is older than this version of Performance Seating supports.",
                        "Focus Point Error", DialogImage.Error);
                    return Result.Failed;
                }

                FamilySymbol symbol = FocusPointFamilyType.GetFocusPointFamilyType(doc, _color).Symbol;
                // A family type must be active before an instance of it can be placed;
                // regenerating applies the activation first.
                if (!symbol.IsActive)
                {
                    symbol.Activate();
                    doc.Regenerate();
                }

                // A horizontal plane at the picked point's height: a point at (10, 5, 3) gives the
                // plane z = 3, so the instance sits where it was picked.
                SketchPlane plane = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, point));
                doc.Create.NewFamilyInstance(point, symbol, plane, StructuralType.NonStructural);
                trans.Commit();
            }

            // The first focus point loads the family that a ready project needs.
            CommandValidations.TestProjectReady(doc);
            return Result.Succeeded;
        }
    }

    public class CreateBlueFocusPointCommand : CreateFocusPointCommand
    {
        public CreateBlueFocusPointCommand() : base(FocusPointTypeColor.Blue) { }

        /// <summary>
        /// Returns the full type name, here
        /// ELDALIA.PerformanceSeating.Revit.core.CreateBlueFocusPointCommand; the other colours
        /// follow the same pattern.
        /// </summary>
        public static string GetPath() => typeof(CreateBlueFocusPointCommand).FullName;
    }

    public class CreateCyanFocusPointCommand : CreateFocusPointCommand
    {
        public CreateCyanFocusPointCommand() : base(FocusPointTypeColor.Cyan) { }

        public static string GetPath() => typeof(CreateCyanFocusPointCommand).FullName;
    }

    public class CreateGreenFocusPointCommand : CreateFocusPointCommand
    {
        public CreateGreenFocusPointCommand() : base(FocusPointTypeColor.Green) { }

        public static string GetPath() => typeof(CreateGreenFocusPointCommand).FullName;
    }

    public class CreateMagentaFocusPointCommand : CreateFocusPointCommand
    {
        public CreateMagentaFocusPointCommand() : base(FocusPointTypeColor.Magenta) { }

        public static string GetPath() => typeof(CreateMagentaFocusPointCommand).FullName;
    }

    public class CreateOrangeFocusPointCommand : CreateFocusPointCommand
    {
        public CreateOrangeFocusPointCommand() : base(FocusPointTypeColor.Orange) { }

        public static string GetPath() => typeof(CreateOrangeFocusPointCommand).FullName;
    }

    public class CreateRedFocusPointCommand : CreateFocusPointCommand
    {
        public CreateRedFocusPointCommand() : base(FocusPointTypeColor.Red) { }

        public static string GetPath() => typeof(CreateRedFocusPointCommand).FullName;
    }

    public class CreateVioletFocusPointCommand : CreateFocusPointCommand
    {
        public CreateVioletFocusPointCommand() : base(FocusPointTypeColor.Violet) { }

        public static string GetPath() => typeof(CreateVioletFocusPointCommand).FullName;
    }

    public class CreateYellowFocusPointCommand : CreateFocusPointCommand
    {
        public CreateYellowFocusPointCommand() : base(FocusPointTypeColor.Yellow) { }

        public static string GetPath() => typeof(CreateYellowFocusPointCommand).FullName;
    }
}
