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
            Document doc = AddInSession.Open();
            new UIApplication(AddInSession.Session).ActiveUIDocument.Selection.QueuePoint(new XYZ(0, 30, 0));

            string message = string.Empty;
            Result result = new CreateBlueFocusPointCommand().Execute(new ExternalCommandData(new UIApplication(AddInSession.Session)), ref message, new ElementSet());

            Assert.Equal(Result.Succeeded, result);
            FamilyInstance point = Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>(), fi => fi.Symbol.FamilyName == "Focus Point");
            Assert.Equal("Blue", point.Symbol.Name);
            Assert.True(new XYZ(0, 30, 0).IsAlmostEqualTo(((LocationPoint)point.Location).Point));
            Assert.Equal("Focus Point-1", point.GetInstanceParameter(RevitSystemSettings.FocusPointNameGuid).AsString());
        }

        [Fact]
        public void WithoutTheFamilyFileInTheAddInFolderNoPointIsPlacedAndTheErrorDialogIsReached()
        {
            Document doc = AddInSession.Open();
            File.Delete(Path.Combine(AddInSession.UiApp.ControlledApplication.CurrentUserAddinsLocation, "Focus Point.rfa"));
            ToolCommandTests.Pick(new XYZ(0, 30, 0));

            Assert.Equal(Result.Failed, ToolCommandTests.Run(typeof(CreateBlueFocusPointCommand), out string message));
            Assert.Matches("PresentationFramework|^Failure has occurred while loading a type", message); // DialogOk's WPF window
            Assert.DoesNotContain(new FilteredElementCollector(doc).OfClass(typeof(Family)), family => family.Name == "Focus Point");
        }
    }
}
