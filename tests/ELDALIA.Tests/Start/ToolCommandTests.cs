using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.PerformanceSeating.Revit.core;
using Xunit;
using RevitProjectSettings = global::PerformanceSeating.Seating.Revit.RevitProjectSettings;

namespace ELDALIA.Tests.Start
{
    /// <summary>The Tools panel's row references, and a pick the user cancels in any of its commands.</summary>
    public class ToolCommandTests
    {
        [Theory]
        [InlineData(typeof(PlaceReferenceCenterCommand), true)]
        [InlineData(typeof(PlaceReferenceEndCommand), false)]
        public void PlaceReferenceDrawsALevelLineBetweenThePickedPointsInTheProjectsLineStyle(Type command, bool center)
        {
            Document doc = AddInSession.Open();
            Pick(new XYZ(-4, 20, 1), new XYZ(5, 22, 3));

            Assert.Equal(Result.Succeeded, Run(command, out _));

            ModelCurve line = Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(ModelCurve)).Cast<ModelCurve>());
            Assert.Equal(center ? RevitProjectSettings.Instance.LineStyleCenterName : RevitProjectSettings.Instance.LineStyleEndName, line.LineStyle.Name);
            Assert.True(new XYZ(-4, 20, 1).IsAlmostEqualTo(line.GeometryCurve.GetEndPoint(0)));
            Assert.True(new XYZ(5, 22, 1).IsAlmostEqualTo(line.GeometryCurve.GetEndPoint(1)));
        }

        [Theory]
        [InlineData(typeof(CreateBlueFocusPointCommand), 0)]
        [InlineData(typeof(PlaceReferenceEndCommand), 1)]
        public void ACancelledPickCancelsTheCommandAndChangesNothing(Type command, int pointsGiven)
        {
            Document doc = AddInSession.Open();
            int elements = new FilteredElementCollector(doc).OfClass(typeof(Element)).Count();
            Pick(Enumerable.Repeat(new XYZ(0, 30, 0), pointsGiven).ToArray());

            Assert.Equal(Result.Cancelled, Run(command, out _));
            Assert.Equal(elements, new FilteredElementCollector(doc).OfClass(typeof(Element)).Count());
        }

        internal static void Pick(params XYZ[] points)
        {
            foreach (XYZ point in points)
            {
                new UIApplication(AddInSession.Session).ActiveUIDocument.Selection.QueuePoint(point);
            }
        }

        internal static Result Run(Type command, out string message)
        {
            message = string.Empty;
            return ((IExternalCommand)Activator.CreateInstance(command)).Execute(new ExternalCommandData(new UIApplication(AddInSession.Session)), ref message, new ElementSet());
        }
    }
}
