/*
 * Runs the rigging lineset commands on a rigging model opened afresh for each test, reaching below
 * their dialogs in two ways: StoreLocator writes what the locator command would store, and
 * Duplicate hands the command this document and invokes its private DuplicateLineset by
 * reflection. The constructor starts the session, records the prompt as dismissed, opens the model
 * and takes its single reference plane, and Dispose removes the dismissal. The duplicate tests
 * call StoreLocator first, because the distances they expect start from the ones it writes. A
 * cancelled pick is judged by the text the run appends to the log.
 */
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.PerformanceRigging.Core;
using ELDALIA.PerformanceRigging.Core.Commands.Helpers;
using ELDALIA.PerformanceSeating.Licensing;
using PerformanceSeating.Seating.Revit;
using Xunit;

namespace ELDALIA.Tests.Linesets
{
    /// <summary>
    /// The rigging lineset commands on a small rigging model (Linesets/rigging-model.json: linesets 12
    /// at y=10 and 30 at y=80, legacy lineset 5 at y=20, a locator plane along y=0 named
    /// Proscenium, its normal towards the linesets). The commands first show the trial prompt, a WPF
    /// dialog, while the trial's registration prompt is due: the tests record it as dismissed, as
    /// the program does when the user asks not to see it again, and put it back after. The
    /// commands' other dialogs are WPF windows too: what a command does after its dialog is tested
    /// below it.
    /// </summary>
    public class LinesetCommandTests : IDisposable
    {
        /// <summary>
        /// Resolved against the test assembly's base directory, so the model copied beside the test
        /// output is found whatever the working directory.
        /// </summary>
        private static readonly string RiggingModel = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Linesets", "rigging-model.json");
        private readonly Document _doc;
        /// <summary>
        /// The model's only reference plane. Single in the constructor throws if the model holds
        /// none or several.
        /// </summary>
        private readonly ReferencePlane _plane;

        public LinesetCommandTests()
        {
            AddInSession.Start();
            LicenseManager.DismissRegistrationPrompt();
            _doc = AddInSession.Open(RiggingModel);
            _plane = new FilteredElementCollector(_doc).OfClass(typeof(ReferencePlane)).Cast<ReferencePlane>().Single();
        }

        public void Dispose()
        {
            // Passing false keeps DeleteValue from throwing when the value is already gone.
            Start.LicenseTests.TrialKey().DeleteValue("PromptDismissed", false);
        }

        [Fact]
        public void SelectLocatorStoresThePlaneAndEachDistanceOnTheLinesetsWithin50FeetOfIt()
        {
            StoreLocator();

            // Lineset 12 at y=10 and legacy lineset 5 at y=20 lie within 50 feet of the plane
            // along y=0, so each gets the plane's name and its distance. Lineset 30 at y=80 is
            // beyond that, so its name stays empty and its distance zero.
            foreach ((string designation, string plane, double distance) in new[] { ("12", "Proscenium", 10.0), ("5", "Proscenium", 20.0), ("30", "", 0.0) })
            {
                Assert.Equal(plane, Lineset(designation).get_Parameter(RiggingSharedParameterSettings.LinesetReferencePlaneGuid).AsString());
                Assert.Equal(distance, Lineset(designation).get_Parameter(RiggingSharedParameterSettings.LinesetDistanceGuid).AsDouble(), 9);
            }
        }

        [Fact]
        public void DuplicateCopiesTheLinesetAtTheSpacingFromItsLocatorNumberingTheCopies()
        {
            StoreLocator();

            Assert.True(Duplicate(new CmdDuplicateLinesets(), Lineset("12"), 1.5, 3));

            // Worked: lineset 12's stored distance of 10 plus 1.5 per copy gives 11.5, 13.0 and
            // 14.5, numbered on from 12 as 13, 14 and 15. With the plane along y=0, each copy's
            // point lies at y equal to its distance.
            foreach ((string number, double distance) in new[] { ("13", 11.5), ("14", 13.0), ("15", 14.5) })
            {
                Element copy = Lineset(number);
                Assert.Equal(distance, copy.get_Parameter(RiggingSharedParameterSettings.LinesetDistanceGuid).AsDouble(), 9);
                Assert.True(new XYZ(0, distance, 0).IsAlmostEqualTo(((LocationPoint)copy.Location).Point));
            }
        }

        [Fact]
        public void ADuplicateThatFailsTurnsTheLinesetUpdaterBackOn()
        {
            StoreLocator();
            // The updaters are turned on first so the assert can show that the failed duplicate
            // leaves the relocate updater on. The finally turns them off, so no later test runs
            // with them.
            UpdaterTriggers.EnableUpdaters(_doc);
            try
            {
                // the copy of legacy lineset 5 has no lineset number to write
                Assert.False(Duplicate(new CmdDuplicateLinesets(), Lineset("5"), 1.5, 1));
                Assert.True(UpdaterTriggers.RelocateLinesetUpdaterOn);
            }
            finally
            {
                UpdaterTriggers.DisableUpdaters();
            }
        }

        [Fact]
        public void LegacyDuplicateCopiesInPlaceWritingTheSpacingAndNamingTheCopiesOnFromTheOriginal()
        {
            StoreLocator();

            Assert.True(Duplicate(new CmdDuplicateLinesetsLegacy(), Lineset("5"), 2, 2));

            // Worked: from lineset 5's distance of 20, copies at +2 and +4 give 22 and 24, named 6
            // and 7. Each copy keeps the original's point (5,20,0).
            foreach ((string name, double distance) in new[] { ("6", 22.0), ("7", 24.0) })
            {
                Element copy = Lineset(name);
                Assert.Equal(distance, copy.get_Parameter(RiggingSharedParameterSettings.LinesetDistanceGuid).AsDouble(), 9);
                Assert.True(new XYZ(5, 20, 0).IsAlmostEqualTo(((LocationPoint)copy.Location).Point));
            }
        }

        [Theory]
        [InlineData(typeof(CmdSelectLocator), "OperationCanceledException")]
        [InlineData(typeof(CmdDuplicateLinesets), "User did not select a lineset")]
        [InlineData(typeof(CmdDuplicateLinesetsLegacy), "User did not select a lineset")]
        public void ACancelledPickFailsTheCommand(Type command, string logged)
        {
            // With no pick made, the locator command logs the exception's type name and each
            // duplicate command logs its message; all three return Failed.
            Assert.Contains(logged, Run(command, out Result result));
            Assert.Equal(Result.Failed, result);
        }

        [Theory]
        [InlineData(null, false)]
        [InlineData("12", true)]
        [InlineData("5", false)]
        public void LinesetCommandsAreAvailableWithADynamicallyScheduledLinesetThatIsNotLegacy(string scheduled, bool available)
        {
            // In the null case nothing is scheduled and the commands stay off. Scheduling lineset
            // 12 turns them on, but scheduling legacy lineset 5 does not.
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
                // Only the family case opens Lineset.rfa, which becomes the active document; the
                // project case keeps the rigging model active.
                AddInSession.UiApp.OpenDocument(AddInSession.Session.FamilyFiles["Lineset.rfa"]);
            }

            // The none case passes a separate Application instead of the session, standing for no
            // open document.
            var uiApp = new UIApplication(active == "none" ? new Application() : AddInSession.Session);
            Assert.Equal(available, new AvailabilityFam().IsCommandAvailable(uiApp, new CategorySet()));
        }

        /// <summary>What CmdSelectLocator stores, after its pick, on the linesets it finds near the plane.</summary>
        private void StoreLocator()
        {
            // Every lineset the locator finds within 50 feet gets the locator's name and its
            // distance, all in one document change.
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
            // The private _doc field must be set before DuplicateLineset runs. If the field is
            // renamed, GetField returns null and SetValue throws.
            command.GetType().GetField("_doc", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, _doc);
            // Anything DuplicateLineset throws comes back wrapped in a TargetInvocationException;
            // the result is unboxed as bool.
            return (bool)command.GetType().GetMethod("DuplicateLineset", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(command, new object[] { new Lineset(_doc, lineset), spacing, quantity });
        }

        private void Change(Action change) => RevitDocuments.Change(_doc, change);

        /// <summary>
        /// Finds a lineset by number or by name, so a legacy lineset with no number is found by
        /// name. The ?. lets an element without the number parameter fall through to the name test;
        /// First throws when nothing matches.
        /// </summary>
        private Element Lineset(string designation) =>
            new FilteredElementCollector(_doc).OfClass(typeof(FamilyInstance)).First(e =>
                e.get_Parameter(RiggingSharedParameterSettings.LinesetNumberGuid)?.AsString() == designation
                || e.get_Parameter(RiggingSharedParameterSettings.LinesetNameGuid).AsString() == designation);

        /// <summary>Runs the command as the host clicks it; returns what it logged.</summary>
        private static string Run(Type command, out Result result)
        {
            string logFile = SupportFileSettings.GetLogFilePath();
            // The log's text before the run is kept so that only what this run appends is
            // returned; a missing log counts as empty.
            string before = File.Exists(logFile) ? File.ReadAllText(logFile) : string.Empty;
            result = Start.ToolCommandTests.Run(command);
            // Cutting at the old length relies on the log only growing during the run. ReadAllText
            // throws if the run left no log.
            return File.ReadAllText(logFile).Substring(before.Length);
        }
    }
}
