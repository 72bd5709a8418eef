/*
 * Runs Tools panel commands through AddInSession with scripted picks. The two reference commands
 * each draw a single model line in their own line style. A command that gets fewer picks than it
 * asks for returns Cancelled and leaves the element count unchanged.
 */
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
            Document doc = AddInSession.Open(Engine.EngineRows.ModelFile);
            // The two picks sit at heights 1 and 3, so the checks below show which height the line
            // keeps.
            Assert.Equal(Result.Succeeded, Run(command, new XYZ(-4, 20, 1), new XYZ(5, 22, 3)));

            ModelCurve line = Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(ModelCurve)).Cast<ModelCurve>());
            Assert.Equal(center ? RevitProjectSettings.Instance.LineStyleCenterName : RevitProjectSettings.Instance.LineStyleEndName, line.LineStyle.Name);
            Assert.True(new XYZ(-4, 20, 1).IsAlmostEqualTo(line.GeometryCurve.GetEndPoint(0)));
            // The second end takes the first pick's z of 1 rather than 3, so the line is level.
            Assert.True(new XYZ(5, 22, 1).IsAlmostEqualTo(line.GeometryCurve.GetEndPoint(1)));
        }

        [Theory]
        [InlineData(typeof(CreateBlueFocusPointCommand), 0)]
        [InlineData(typeof(PlaceReferenceEndCommand), 1)]
        public void ACancelledPickCancelsTheCommandAndChangesNothing(Type command, int pointsGiven)
        {
            Document doc = AddInSession.Open();
            int elements = new FilteredElementCollector(doc).OfClass(typeof(Element)).Count();
            // Zero picks cancels the focus point at its only pick, and one pick cancels the end
            // reference at its second.
            Assert.Equal(Result.Cancelled, Run(command, Enumerable.Repeat(new XYZ(0, 30, 0), pointsGiven).ToArray()));
            // Counting every element before and after shows that the cancelled command added or
            // removed nothing.
            Assert.Equal(elements, new FilteredElementCollector(doc).OfClass(typeof(Element)).Count());
        }

        /// <summary>Clicks the command of that type, which may be internal, as Revit makes it.</summary>
        internal static Result Run(Type command, params XYZ[] picks) => AddInSession.Click((IExternalCommand)Activator.CreateInstance(command), picks);
    }
}
