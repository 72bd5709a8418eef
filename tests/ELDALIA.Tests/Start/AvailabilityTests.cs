/*
 * Checks that the seat commands' availability class and the project availability class both allow
 * a command only when the active document is a project. The test opens a project and then keeps
 * it, opens a family over it, or closes it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.PerformanceRigging.Core;
using ELDALIA.PerformanceSeating.Revit.core;
using Xunit;

namespace ELDALIA.Tests.Start
{
    public class AvailabilityTests
    {
        [Theory]
        [InlineData("project", true)]
        [InlineData("family", false)]
        [InlineData("none", false)]
        public void SeatingAndProjectCommandsAreEnabledOnlyInAnOpenProject(string active, bool enabled)
        {
            Document project = AddInSession.Open();
            if (active == "family")
            {
                AddInSession.UiApp.OpenDocument(new Document(AddInSession.Session, "Seat", isFamilyDocument: true));
            }
            else if (active == "none")
            {
                AddInSession.UiApp.CloseDocument(project);
            }

            Assert.Equal(enabled, Available(new AvailabilitySeatCommand()));
            Assert.Equal(enabled, Available(new AvailabilityProj()));
        }

        /// <summary>
        /// Asks the availability class directly, with a fresh UIApplication and an empty category
        /// set, so only the active document decides; LicenseTests uses it too.
        /// </summary>
        internal static bool Available(IExternalCommandAvailability availability) =>
            availability.IsCommandAvailable(new UIApplication(AddInSession.Session), new CategorySet());
    }
}
