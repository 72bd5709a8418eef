using Autodesk.Revit.UI;
using ELDALIA.PerformanceSeating.Licensing;
using ELDALIA.PerformanceSeating.Revit.core;
using Xunit;

namespace ELDALIA.Tests.Start
{
    /// <summary>
    /// Help and About go behind the trial prompt. Here each stops where Mono stops it: at the
    /// prompt's WPF dialog, at the About dialog, or at Help's shell-execute of its address; the
    /// command logs and writes the error, and fails.
    /// </summary>
    public class HelpAboutTests
    {
        [Theory]
        [InlineData(typeof(ShowHelpCommand), false, "TrialPromptHelper.ShowIfNeeded")]
        [InlineData(typeof(ShowHelpCommand), true, "System.Diagnostics.Process.StartWithShellExecuteEx")]
        [InlineData(typeof(ShowAboutCommand), true, "ShowAboutCommand.Execute")]
        public void InAFreshTrialThePromptComesFirstUntilTheUserDismissesIt(Type command, bool dismissed, string stoppedIn)
        {
            AddInSession.Open();
            if (dismissed)
            {
                LicenseManager.DismissRegistrationPrompt();
            }
            TextWriter console = Console.Out;
            var written = new StringWriter();
            Console.SetOut(written);
            try
            {
                Assert.Equal(!dismissed, LicenseManager.ShouldShowRegistration);
                Assert.Equal(Result.Failed, ToolCommandTests.Run(command));
            }
            finally
            {
                Console.SetOut(console);
                LicenseTests.TrialKey().DeleteValue("PromptDismissed", false);
            }

            Assert.Contains(stoppedIn, written.ToString().Split('\n').First(line => line.TrimStart().StartsWith("at ")));
        }
    }
}
