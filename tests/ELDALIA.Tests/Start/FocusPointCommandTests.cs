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
    }
}
