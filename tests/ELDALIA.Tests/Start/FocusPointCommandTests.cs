using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.PBRevitUtils.Families;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating.Revit;
using Xunit;

namespace ELDALIA.Tests.Start
{
    public class FocusPointCommandTests
    {
        [Fact]
        public void BlueFocusPointLoadsTheFamilyAndPlacesANamedPointWherePicked()
        {
            Document doc = AddInSession.Open(Engine.EngineRows.ModelFile);

            // Click picks (0, 30, 0) for the command.
            Assert.Equal(Result.Succeeded, AddInSession.Click(new CreateBlueFocusPointCommand(), new XYZ(0, 30, 0)));
            FamilyInstance point = Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>(), fi => fi.Symbol.FamilyName == "Focus Point");
            Assert.Equal("Blue", point.Symbol.Name);
            // Compared within tolerance, because the placed point may differ from the picked one
            // by rounding.
            Assert.True(new XYZ(0, 30, 0).IsAlmostEqualTo(((LocationPoint)point.Location).Point));
            // The focus point updater numbers the points from 1.
            Assert.Equal("Focus Point-1", point.GetInstanceParameter(RevitSystemSettings.FocusPointNameGuid).AsString());
        }

        [Fact]
        public void WithoutTheFamilyFileInTheAddInFolderNoPointIsPlaced()
        {
            Document doc = AddInSession.Open(Engine.EngineRows.ModelFile);
            // The command loads the family from the user add-ins folder. With the file gone, it
            // must fail and leave no family behind.
            File.Delete(Path.Combine(AddInSession.UiApp.ControlledApplication.CurrentUserAddinsLocation, "Focus Point.rfa"));

            Assert.Equal(Result.Failed, AddInSession.Click(new CreateBlueFocusPointCommand(), new XYZ(0, 30, 0)));
            Assert.DoesNotContain(new FilteredElementCollector(doc).OfClass(typeof(Family)), family => family.Name == "Focus Point");
        }
    }
}
