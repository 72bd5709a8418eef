using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.PerformanceSeating.Licensing;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating.Revit;
using Xunit;

namespace ELDALIA.Tests.Start
{
    /// <summary>
    /// Help and About below their dialogs (WPF windows): the trial prompt that both show first in
    /// a fresh trial, and the add-in's version that About shows.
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
        public void AboutShowsTheAddInsVersion()
        {
            AddInSession.Start();
            var about = new About("Performance Seating", RevitControlledApplication.GetAddinVersion(), RevitSystemSettings.Copyright, new AboutLogSettings());

            Assert.Equal("0.3.6.0", about.Version);
        }
    }
}
