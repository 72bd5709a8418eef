using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.PerformanceSeating.Licensing;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating.Revit;
using Xunit;

namespace ELDALIA.Tests.Start
{
    /// <summary>
    /// Help and About below their dialogs (WPF windows): the trial prompt that both show first in
    /// a fresh trial, and what About keeps of its verbose logging box once it closes.
    /// </summary>
    public class HelpAboutTests
    {
        [Fact]
        public void InAFreshTrialThePromptComesFirstUntilTheUserDismissesIt()
        {
            AddInSession.Start();
            Assert.True(LicenseManager.ShouldShowRegistration);
            LicenseManager.DismissRegistrationPrompt();
            try
            {
                Assert.False(LicenseManager.ShouldShowRegistration);
            }
            finally
            {
                LicenseTests.TrialKey().DeleteValue("PromptDismissed", false);
            }
        }

        [Fact]
        public void AboutKeepsTheVerboseLoggingBoxAsTheUserLeavesIt()
        {
            AddInSession.Start();
            var about = new About("Performance Seating", RevitControlledApplication.GetAddinVersion(), RevitSystemSettings.Copyright,
                new AboutLogSettings { VerboseLoggingEnabled = RevitSystemSettings.VerboseLoggingEnabled });
            bool verbose = about.VerboseLoggingChecked;
            about.VerboseLoggingChecked = !verbose;
            try
            {
                RevitSystemSettings.SetVerboseLogging(about.VerboseLoggingChecked);

                Assert.Equal(!verbose, RevitSystemSettings.VerboseLoggingEnabled);
            }
            finally
            {
                RevitSystemSettings.SetVerboseLogging(verbose);
            }
        }
    }
}
