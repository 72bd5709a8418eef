using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ELDALIA.PerformanceRigging.Core;
using ELDALIA.PerformanceRigging.Core.Commands.Helpers;
using ELDALIA.PerformanceSeating.Licensing;
using Microsoft.Win32;
using PerformanceSeating.Seating.Revit;
using Xunit;

namespace ELDALIA.Tests.Linesets
{
    /// <summary>
    /// The 003 lineset commands on a small rigging model (Linesets/rigging-model.json: linesets 12
    /// at y=10 and 30 at y=80, legacy lineset 5 at y=20) with a locator plane along y=0 named
    /// Proscenium, its normal towards the linesets. The commands first show the trial prompt, a WPF
    /// dialog, while the trial's registration prompt is due: the tests record it as dismissed, as
    /// the program does when the user asks not to see it again, and put it back after. Every other
    /// dialog of the commands throws under Mono, so a command's run ends there; what it does after
    /// its dialog is tested below it.
    /// </summary>
    public class LinesetCommandTests : IDisposable
    {
        private static readonly string RiggingModel = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Linesets", "rigging-model.json");
        private readonly Document _doc;
        private ReferencePlane _plane;

        public LinesetCommandTests()
        {
            AddInSession.Start();
            LicenseManager.DismissRegistrationPrompt();
            _doc = AddInSession.Open(RiggingModel);
            Change(() =>
            {
                _plane = _doc.Create.NewReferencePlane(new XYZ(10, 0, 0), new XYZ(-10, 0, 0), XYZ.BasisZ, _doc.ActiveView);
                _plane.Name = "Proscenium";
            });
        }

        public void Dispose()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MibeVan\PerformanceSeating", true))
            {
                key?.DeleteValue("PromptDismissed", false);
            }
        }

        [Fact]
        public void SelectLocatorMarksThePreselectedLinesetsUpToItsStoredDialogThenKeepsNothing()
        {
            Element ls12 = Lineset("12");
            Selection().SetElementIds(new List<ElementId> { ls12.Id });
            Selection().QueueElements(_plane.Id);

            string log = Run(typeof(CmdSelectLocator), out Result result);

            Assert.Equal(Result.Failed, result);
            Assert.Contains("DialogOk.Show", log);
            Assert.Equal(0, ls12.get_Parameter(RiggingSharedParameterSettings.DynamicSchedulingGuid).AsInteger());
            Assert.Equal(string.Empty, ls12.get_Parameter(RiggingSharedParameterSettings.LinesetReferencePlaneGuid).AsString());
        }

        [Fact]
        public void SelectLocatorStoresThePlaneAndEachDistanceOnTheLinesetsWithin50FeetOfIt()
        {
            StoreLocator();

            foreach ((string designation, string plane, double distance) in new[] { ("12", "Proscenium", 10.0), ("5", "Proscenium", 20.0), ("30", "", 0.0) })
            {
                Assert.Equal(plane, Lineset(designation).get_Parameter(RiggingSharedParameterSettings.LinesetReferencePlaneGuid).AsString());
                Assert.Equal(distance, Lineset(designation).get_Parameter(RiggingSharedParameterSettings.LinesetDistanceGuid).AsDouble(), 9);
            }
        }

        [Theory]
        [InlineData(typeof(CmdDuplicateLinesets), "12")]
        [InlineData(typeof(CmdDuplicateLinesetsLegacy), "5")]
        public void DuplicateTakesThePickedLinesetToItsDialogCopyingNothing(Type command, string designation)
        {
            StoreLocator();
            Selection().QueueElements(Lineset(designation).Id);
            int count = Instances();

            string log = Run(command, out Result result);

            Assert.Equal(Result.Failed, result);
            Assert.Contains("PresentationFramework", log);
            Assert.Equal(count, Instances());
        }

        [Fact]
        public void DuplicateCopiesTheLinesetAtTheSpacingFromItsLocatorNumberingTheCopies()
        {
            StoreLocator();

            Assert.True(Duplicate(new CmdDuplicateLinesets(), Lineset("12"), 1.5, 3));

            foreach ((string number, double distance) in new[] { ("13", 11.5), ("14", 13.0), ("15", 14.5) })
            {
                Element copy = Lineset(number);
                Assert.Equal(distance, copy.get_Parameter(RiggingSharedParameterSettings.LinesetDistanceGuid).AsDouble(), 9);
                Assert.True(new XYZ(0, distance, 0).IsAlmostEqualTo(((LocationPoint)copy.Location).Point));
            }
        }

        [Fact]
        public void LegacyDuplicateCopiesInPlaceWritingTheSpacingAndNamingTheCopiesOnFromTheOriginal()
        {
            StoreLocator();

            Assert.True(Duplicate(new CmdDuplicateLinesetsLegacy(), Lineset("5"), 2, 2));

            foreach ((string name, double distance) in new[] { ("6", 22.0), ("7", 24.0) })
            {
                Element copy = Lineset(name);
                Assert.Equal(distance, copy.get_Parameter(RiggingSharedParameterSettings.LinesetDistanceGuid).AsDouble(), 9);
                Assert.True(new XYZ(5, 20, 0).IsAlmostEqualTo(((LocationPoint)copy.Location).Point));
            }
        }

        [Theory]
        [InlineData("", null)]
        [InlineData("Fly Rail", null)]
        [InlineData("Proscenium", "Proscenium")]
        public void ALinesetHasALocatorOnlyWhenItNamesAPlaneOfTheModel(string stored, string locator)
        {
            Element ls12 = Lineset("12");
            Change(() => LinesetHelper.SetReferencePlaneParameter(ls12, stored));

            Assert.Equal(locator, LinesetLocator.GetLocator(new Lineset(_doc, ls12))?.LocatorName);
        }

        [Theory]
        [InlineData(typeof(CmdDuplicateLinesets))]
        [InlineData(typeof(CmdDuplicateLinesetsLegacy))]
        public void DuplicateStopsBeforeItsPickInAFamilyDocument(Type command)
        {
            Document family = AddInSession.Session.FamilyFiles["Lineset.rfa"];
            Change(() => family.ActiveView = View.Create(family, "Ref. Level"), family);
            AddInSession.UiApp.OpenDocument(family);
            Selection().QueueElements();

            Assert.Contains("PresentationFramework", Run(command, out Result result));
            Assert.Equal(Result.Failed, result);
            // The answer is still there for the next pick: an empty one, not a cancel.
            Assert.Empty(Selection().PickObjects(ObjectType.Element, new SelectionFilterReferencePlane()));
        }

        [Theory]
        [InlineData(typeof(CmdSelectLocator), "OperationCanceledException")]
        [InlineData(typeof(CmdDuplicateLinesets), "User did not select a lineset")]
        [InlineData(typeof(CmdDuplicateLinesetsLegacy), "User did not select a lineset")]
        public void ACancelledPickFailsTheCommand(Type command, string logged)
        {
            Assert.Contains(logged, Run(command, out Result result));
            Assert.Equal(Result.Failed, result);
        }

        [Theory]
        [InlineData(null, false)]
        [InlineData("12", true)]
        [InlineData("5", false)]
        public void LinesetCommandsAreAvailableWithADynamicallyScheduledLinesetThatIsNotLegacy(string scheduled, bool available)
        {
            if (scheduled != null)
            {
                Change(() => new Lineset(_doc, Lineset(scheduled)).SetDynamicScheduling(true));
            }

            Assert.Equal(available, new AvailabilityLs().IsCommandAvailable(new UIApplication(AddInSession.Session), new CategorySet()));
        }

        [Theory]
        [InlineData("family", true)]
        [InlineData("project", false)]
        [InlineData("none", false)]
        public void FamilyCommandsAreAvailableInAFamilyDocumentOnly(string active, bool available)
        {
            if (active == "family")
            {
                AddInSession.UiApp.OpenDocument(AddInSession.Session.FamilyFiles["Lineset.rfa"]);
            }

            var uiApp = new UIApplication(active == "none" ? new Application() : AddInSession.Session);
            Assert.Equal(available, new AvailabilityFam().IsCommandAvailable(uiApp, new CategorySet()));
        }

        /// <summary>What CmdSelectLocator stores, after its pick, on the linesets it finds near the plane.</summary>
        private void StoreLocator()
        {
            var locator = new LinesetLocator(_plane);
            Change(() =>
            {
                foreach (Lineset ls in locator.GetLinesetsWithinDistance(50))
                {
                    LinesetHelper.SetReferencePlaneParameter(ls.LinesetElement, locator.LocatorName);
                    locator.UpdateLinesetDistanceParameter(ls, _plane);
                }
            });
        }

        /// <summary>The command's copying below its dialog (its private DuplicateLineset), in this document.</summary>
        private bool Duplicate(IExternalCommand command, Element lineset, double spacing, int quantity)
        {
            command.GetType().GetField("_doc", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, _doc);
            return (bool)command.GetType().GetMethod("DuplicateLineset", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(command, new object[] { new Lineset(_doc, lineset), spacing, quantity });
        }

        private void Change(Action change, Document doc = null) => RevitDocuments.Change(doc ?? _doc, change);

        private int Instances() => new FilteredElementCollector(_doc).OfClass(typeof(FamilyInstance)).Count();

        private static Selection Selection() => AddInSession.UiDoc.Selection;

        private Element Lineset(string designation) =>
            new FilteredElementCollector(_doc).OfClass(typeof(FamilyInstance)).First(e =>
                e.get_Parameter(RiggingSharedParameterSettings.LinesetNumberGuid)?.AsString() == designation
                || e.get_Parameter(RiggingSharedParameterSettings.LinesetNameGuid).AsString() == designation);

        /// <summary>Runs the command as the host clicks it; returns what it logged.</summary>
        private static string Run(Type command, out Result result)
        {
            string logFile = SupportFileSettings.GetLogFilePath();
            string before = File.Exists(logFile) ? File.ReadAllText(logFile) : string.Empty;
            result = Start.ToolCommandTests.Run(command);
            return File.ReadAllText(logFile).Substring(before.Length);
        }
    }
}
