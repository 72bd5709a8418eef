/*
 * Drives the settings window's view model through InSettings, which uses it inside a document
 * change and then executes OK or Cancel. The tests check naming conventions, view name checks,
 * reference line styles, row label previews, the licence tab and the trial prompt's decision.
 * Tests that change shared defaults or the trial's registry values restore them in a finally
 * block. The private prompt helper is reached by reflection through PromptHelper, and
 * LicenseManager.Initialize re-reads the licence state after each registry change.
 */
using System.Globalization;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.PerformanceSeating.Licensing;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using ELDALIA.PerformanceSeating.Seating.Settings.Json;
using Microsoft.Win32;
using Xunit;

namespace ELDALIA.Tests.Pane
{
    /// <summary>
    /// The settings window's view model, opened in a transaction as its Settings button and the
    /// licence prompt open it; its tabs are WPF, their view models are not.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// Passing true makes GetType throw if the helper type is missing; the throw comes on first
        /// use of this class.
        /// </summary>
        private static readonly Type PromptHelper = typeof(MainPageViewModel).Assembly.GetType("ELDALIA.PerformanceSeating.Revit.core.TrialPromptHelper", true);

        /// <summary>
        /// The edits are kept in a project that has never saved its settings.
        /// </summary>
        [Theory]
        [InlineData(false, "-")]
        [InlineData(true, "_")]
        public void NamingConventionsShowTheNamesToComeAndOkKeepsTheEditsInTheProject(bool saveAsDefaults, string defaultSeparator)
        {
            Document doc = AddInSession.Open();
            try
            {
                // OK is executed, so the edits are saved to the project.
                InSettings(doc, true, window =>
                {
                    NamingConventionSettingsSubControlViewModel naming = window.NamingConventions;
                    // Each example is the default name, then its separator, then 1.
                    Assert.Equal(new[] { "Venue-1", "Section-1", "Focus Point-1" }, new[] { naming.VenueNameExample, naming.PlanAreaNameExample, naming.FocusPointNameExample });
                    // Choosing '_' for sections changes the section example at once.
                    naming.SelectedPlanAreaSeparator = naming.Separators.First(s => s.Character == '_');
                    naming.VenueDefaultName = "Hall";
                    Assert.Equal("Section_1", naming.PlanAreaNameExample);
                    // Only with SaveAsDefaults set does '_' also reach the JSON defaults;
                    // otherwise they keep '-'.
                    window.SaveAsDefaults = saveAsDefaults;
                });

                // Read back from the document, after another project was active.
                AddInSession.Open();
                // Another project is active and the shared settings are re-initialised, so the
                // values read after reactivating must come from the document itself.
                ProjectSettings.Instance.Initialize(false);
                AddInSession.UiApp.OpenDocument(doc);
                Assert.Equal('_', ProjectSettings.Instance.PlanAreaNameSeparator);
                Assert.Equal("Hall", ProjectSettings.Instance.VenueName);
                Assert.Equal(defaultSeparator, JsonSettingsManager.Settings.ProjectDefaults.PlanAreaNameSeparator);
            }
            finally
            {
                // Defaults and shared settings go back to '-' and Venue for later tests, whether
                // or not the asserts passed.
                ProjectSettings.SetDefaultPlanAreaNameSeparator('-');
                ProjectSettings.SetDefaultVenueName("Venue");
                ProjectSettings.Instance.Initialize(false);
            }
        }

        /// <summary>
        /// A separator the list does not hold (here the default, as settings.json may give it) is
        /// shown unselected; OK with another name edited keeps it, in the project and the defaults.
        /// </summary>
        [Fact]
        public void ASeparatorTheListDoesNotHoldIsKeptWhenTheOtherNamesAreSaved()
        {
            Document doc = AddInSession.Open();
            // '/' is not among the listed separators.
            ProjectSettings.SetDefaultVenueNameSeparator('/');
            try
            {
                InSettings(doc, true, window =>
                {
                    Assert.Null(window.NamingConventions.SelectedVenueSeparator);
                    window.NamingConventions.FocusPointDefaultName = "Stage";
                    window.SaveAsDefaults = true;
                });

                // Only the focus point name was edited, yet the unselected '/' is still saved in
                // both the project and the defaults.
                Assert.Equal("Stage", ProjectSettings.Instance.FocusPointName);
                Assert.Equal('/', ProjectSettings.Instance.VenueNameSeparator);
                Assert.Equal("/", JsonSettingsManager.Settings.ProjectDefaults.VenueNameSeparator);
            }
            finally
            {
                ProjectSettings.SetDefaultVenueNameSeparator('-');
                ProjectSettings.SetDefaultFocusPointName("Focus Point");
                ProjectSettings.Instance.Initialize(false);
            }
        }

        [Fact]
        public void AViewNameThatDoesNotBeginWithALetterIsRefused()
        {
            InSettings(AddInSession.Open(), false, window =>
            {
                NamingConventionSettingsSubControlViewModel naming = window.NamingConventions;
                string kept = naming.View3DName;

                // The name begins with a digit. The throw is recorded, and the old name must
                // remain.
                Record.Exception(() => naming.View3DName = "3D Seating");  // its error dialog (WPF)
                Assert.Equal(kept, naming.View3DName);
                naming.View3DName = "Seating 3D";
                Assert.Equal("Seating 3D", naming.View3DName);
            });
        }

        [Fact]
        public void ResetMakesTheTwoReferenceLineStylesWithTheStoredNamesColoursAndWeights()
        {
            Document doc = AddInSession.Open(Engine.EngineRows.ModelFile);
            InSettings(doc, false, window =>
            {
                ProjectReferenceLineSubControlViewModel lines = window.ReferenceLines;
                // The model has neither style yet, so Reset is offered.
                Assert.True(lines.ResetVisible);

                Record.Exception(() => lines.ResetLinestyleCommand.Execute(null));  // "Line Styles Created" (WPF)

                Assert.True(lines.SettingsEnabled);
                // Each style reads as "red,green,blue weight": -SeatRef-Center is 255,128,0 with
                // weight 2, and -SeatRef-End is 128,0,0 with weight 2.
                Assert.Equal("255,128,0 2 128,0,0 2", string.Join(" ", new[] { "-SeatRef-Center", "-SeatRef-End" }.Select(name =>
                {
                    Category style = LineCommands.GetLineStyleSubCategory(name, doc);
                    return $"{style.LineColor.Red},{style.LineColor.Green},{style.LineColor.Blue} {style.GetLineWeight(GraphicsStyleType.Projection)}";
                })));
            });
        }

        /// <summary>
        /// Styles of those names without a line weight keep the tab off; Reset leaves them as they
        /// are.
        /// </summary>
        [Fact]
        public void ResetLeavesStylesThatExist()
        {
            Document doc = AddInSession.Open(Engine.EngineRows.ModelFile);
            RevitDocuments.Change(doc, () =>
            {
                Category lines = doc.Settings.Categories[BuiltInCategory.OST_Lines];
                doc.Settings.Categories.NewSubcategory(lines, "-SeatRef-Center");
                doc.Settings.Categories.NewSubcategory(lines, "-SeatRef-End");
            });
            InSettings(doc, false, window =>
            {
                Assert.True(window.ReferenceLines.ResetVisible);

                Record.Exception(() => window.ReferenceLines.ResetLinestyleCommand.Execute(null));  // its dialog (WPF)

                // The weight is still null, so Reset did not rewrite the existing style, and the
                // tab stays off.
                Assert.Null(LineCommands.GetLineStyleSubCategory("-SeatRef-Center", doc).GetLineWeight(GraphicsStyleType.Projection));
                Assert.False(window.ReferenceLines.SettingsEnabled);
            });
        }

        [Theory]
        [InlineData("10", "I, O", "A B C D J K")]
        [InlineData("10", "", "A B C D I J")]
        [InlineData("5", "I, O", "A B C D E ERROR")]
        public void RowNumberingPreviewsTheFirstFourAndTheLastTwoRowLabels(string rows, string excluded, string labels)
        {
            InSettings(AddInSession.Open(), false, window =>
            {
                window.RowNumbers.MaximumRows = rows;
                window.RowNumbers.ExcludedValues = excluded;

                LabelSchemeLayoutSubControlViewModel preview = window.LabelScheme;
                Assert.Equal(labels, string.Join(" ", preview.Row1Label, preview.Row2Label, preview.Row3Label, preview.Row4Label, preview.Row5Label, preview.Row6Label));
            });
        }

        /// <summary>
        /// With manual seat numbers the preview shows three groups of four rows and two rows ten
        /// further on: rows 1-4, 15-16, 17-20, 31-32, 33-36 and 47-48; slots past the last row read ERR.
        /// </summary>
        [Theory]
        [InlineData("48", "R LL MM YY ZZ")]
        [InlineData("40", "R LL MM ERR ERR")]
        public void WithManualSeatNumbersTheRowPreviewHasEighteenLabels(string rows, string labels)
        {
            // Set before the project opens, so the project takes the manual scheme; the finally
            // puts the default back.
            ProjectSettings.SetDefaultSeatNumberSchemeType(SeatNumberSchemeType.Manual);
            try
            {
                InSettings(AddInSession.Open(), false, window =>
                {
                    window.RowNumbers.MaximumRows = rows;

                    LabelSchemeLayoutSubControlViewModel preview = window.LabelScheme;
                    // Worked: slots 6, 15, 16, 17 and 18 are rows 16, 35, 36, 47 and 48. With 40
                    // rows, the last two are past the end and read ERR.
                    Assert.Equal(labels, string.Join(" ", preview.AltRow6Label, preview.AltRow15Label, preview.AltRow16Label, preview.AltRow17Label, preview.AltRow18Label));
                });
            }
            finally
            {
                ProjectSettings.SetDefaultSeatNumberSchemeType(SeatNumberSchemeType.NumericalEvenOdd);
            }
        }

        /// <summary>
        /// The licence prompt opens the window at this tab, showing the local trial. No button is
        /// clicked: activation would reach the licence server.
        /// </summary>
        [Fact]
        public void LicenceTabShowsTheLocalTrial()
        {
            Document doc = AddInSession.Open();
            // Called as a static method, with command data built on the session and the text
            // "test", before the window is taken below.
            PromptHelper.GetMethod("OpenSettingsToLicenseTab").Invoke(null, new object[] { new ExternalCommandData(new UIApplication(AddInSession.Session)), "test" });
            MainSettingsWindowViewModel window = MainSettingsWindowViewModel.Instance;
            // Answered with Cancel, so nothing is saved.
            InSettings(doc, false, _ =>
            {
                Assert.Equal(MainSettingsWindowViewModel.LicenseTabIndex, window.SelectedTabIndex);
                LicenseSubControlViewModel licence = window.License;
                Assert.StartsWith("Trial: ", licence.LicenseStatusMessage);
                // In order: activate, extend trial, purchase, deactivate, manage licence; only the
                // first two show for a trial.
                Assert.Equal(new[] { true, true, false, false, false }, new[] { licence.ActivateVisible, licence.ExtendTrialVisible, licence.PurchaseVisible, licence.DeactivateVisible, licence.ManageLicenseVisible });
            });
        }

        /// <summary>
        /// A trial with the registration prompt due, or an expired one, shows the prompt (WPF,
        /// tested here below it), whose buttons decide; otherwise the command goes on.
        /// </summary>
        [Theory]
        [InlineData(0, false, false, false)]
        [InlineData(0, true, false, true)]
        [InlineData(0, false, true, true)]
        [InlineData(8, true, true, false)]
        public void TrialPromptDecidesFromTheLicenceState(int trialStartedDaysAgo, bool dismissed, bool registered, bool goesOn)
        {
            // The trial's values live under the current user's key. The using block disposes the
            // key after the finally has restored them.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\MibeVan\PerformanceSeating"))
            {
                try
                {
                    // Today minus the given days, written as year-month-day in the invariant
                    // culture.
                    key.SetValue("TrialStart", DateTime.Now.Date.AddDays(-trialStartedDaysAgo).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    if (dismissed) key.SetValue("PromptDismissed", "1");
                    if (registered) key.SetValue("TrialRegistered", "1");
                    // Re-read so the licence state reflects the values just written.
                    LicenseManager.Initialize();
                    MethodInfo showIfNeeded = PromptHelper.GetMethod("ShowIfNeeded");

                    if (goesOn)
                    {
                        // With a trial started today that is dismissed or registered, the helper
                        // returns Continue and the command goes on.
                        Assert.Equal(TrialPromptOutcome.Continue, showIfNeeded.Invoke(null, null));
                    }
                    else
                    {
                        // In the other cases the WPF prompt would open, so only the state that
                        // opens it is checked: a trial started today with neither flag set, or one
                        // started eight days ago with both set.
                        Assert.True(LicenseManager.Status == LicenseStatus.Expired || LicenseManager.ShouldShowRegistration);
                    }
                }
                finally
                {
                    // Reset to a trial started today with neither flag set, and re-read so later
                    // tests see that state.
                    key.SetValue("TrialStart", DateTime.Now.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    key.DeleteValue("PromptDismissed", false);
                    key.DeleteValue("TrialRegistered", false);
                    LicenseManager.Initialize();
                }
            }
        }

        /// <summary>
        /// Uses the settings window in a transaction, then answers it with OK or Cancel.
        /// </summary>
        private static void InSettings(Document doc, bool ok, Action<MainSettingsWindowViewModel> use)
        {
            RevitDocuments.Change(doc, () =>
            {
                // Taken inside the change, so OK writes into this document.
                MainSettingsWindowViewModel window = MainSettingsWindowViewModel.Instance;
                // The finally executes OK or Cancel even when an assert inside use fails, so the
                // window is answered either way.
                try
                {
                    use(window);
                }
                finally
                {
                    (ok ? window.OkCommand : window.CancelCommand).Execute(null);
                }
            });
        }
    }
}
