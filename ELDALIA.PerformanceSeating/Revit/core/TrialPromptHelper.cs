using System;
using System.Diagnostics;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.MVVMToolkit.DialogServices;
using ELDALIA.PBUtils;
using PBLogger = ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Licensing;
using ELDALIA.PerformanceSeating.UI;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Shows the trial registration prompt based on license state,
    /// used both at plugin startup and as a gate before command execution.
    /// </summary>
    internal static class TrialPromptHelper
    {
        /// <summary>
        /// Checks if the trial registration prompt should be shown and displays it.
        /// Returns the prompt outcome so the caller can decide what to do next.
        /// Shows the update-available prompt first (if an update is pending) when no
        /// trial/license prompt is due.
        /// </summary>
        public static TrialPromptOutcome ShowIfNeeded()
        {
            // An expired trial takes priority over every other prompt, so this flag decides which
            // branch runs and whether the update prompt may show.
            bool trialExpired = LicenseManager.Status == LicenseStatus.Expired;

            // Show update prompt only when no trial/license prompt is due.
            if (!trialExpired && !LicenseManager.ShouldShowRegistration)
                ShowUpdatePromptIfNeeded();

            // In the expired branch every button either aborts the command, reroutes to the
            // license tab or continues; there is no DoNotShowAgain here.
            if (trialExpired)
            {
                // Expired — show required dialog (cannot close without action)
                var isRegistered = LicenseManager.IsTrialRegistered();
                var dialog = new TrialRegistrationDialog(isRegistered
                    ? TrialDialogMode.ExpiredRegistered
                    : TrialDialogMode.ExpiredLocal);
                dialog.ShowDialog();
                // Choosing to register or purchase opens the browser and returns Aborted, so the
                // caller must not run the command afterwards.
                if (dialog.Registered)
                {
                    // Open checkout — block command execution
                    OpenUrl(LicenseManager.GetTrialCheckoutUrl(null, null));
                    return TrialPromptOutcome.Aborted;
                }
                if (dialog.Purchase)
                {
                    OpenUrl(LicenseManager.GetPurchaseUrl());
                    return TrialPromptOutcome.Aborted;
                }
                if (dialog.NavigateToLicense)
                    return TrialPromptOutcome.NavigateToLicense;
                // Continue with command
                return TrialPromptOutcome.Continue;
            }

            // During an active trial, registering returns NavigateToLicense instead of Aborted, so
            // the command is never blocked here.
            if (LicenseManager.ShouldShowRegistration)
            {
                // Active trial — show "please register" prompt (non-blocking for commands)
                var dialog = new TrialRegistrationDialog(TrialDialogMode.ActiveTrial);
                dialog.ShowDialog();
                if (dialog.Registered)
                {
                    OpenUrl(LicenseManager.GetTrialCheckoutUrl(null, null));
                    return TrialPromptOutcome.NavigateToLicense;
                }
                if (dialog.NavigateToLicense)
                    return TrialPromptOutcome.NavigateToLicense;
                // Dismissal is recorded only when the user ticked the box and chose neither
                // registration nor the license tab.
                if (dialog.DoNotShowAgain)
                    LicenseManager.DismissRegistrationPrompt();
            }

            return TrialPromptOutcome.Continue;
        }

        /// <summary>
        /// Opens the Settings dialog with the License &amp; Registration tab selected.
        /// Used by NavigateToLicense from the trial prompt outcome.
        /// </summary>
        public static void OpenSettingsToLicenseTab(ExternalCommandData commandData, string commandPath)
        {
            try
            {
                var doc = commandData.Application.ActiveUIDocument.Document;
                var dialogService = RevitControlledApplication.GetDialogService();

                // The settings dialog runs inside its own transaction so that saved settings
                // written to the document commit together as one step.
                using (Transaction trans = new Transaction(doc, "OpenLicenseSettings"))
                {
                    trans.Start();
                    var settingsViewModel = MainSettingsWindowViewModel.Instance;
                    settingsViewModel.NavigateToLicenseTab();
                    // The handlers are empty; the dialog result is read from SettingsWereSaved
                    // after the dialog closes.
                    settingsViewModel.OkClicked += (s, e) => { };
                    settingsViewModel.CancelClicked += (s, e) => { };

                    if (dialogService != null)
                        dialogService.ShowDialog(settingsViewModel);

                    if (settingsViewModel.SettingsWereSaved)
                        MainPageViewModel.Refresh(true);

                    trans.Commit();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the caller gets no signal that the
                // settings dialog failed.
                PBLogger.LogCommands.LogError(commandPath, ex);
            }
        }

        private static void OpenUrl(string? url)
        {
            // A null or blank link is ignored instead of being passed to Process.Start.
            if (string.IsNullOrWhiteSpace(url)) return;
            // UseShellExecute is needed on .NET 8 to open a link in the default browser; without
            // it Process.Start tries to run the link as an executable.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// Shows update prompt if an update is available and not dismissed,
        /// unless the user already saw it for the latest version this session.
        /// </summary>
        private static void ShowUpdatePromptIfNeeded()
        {
            try
            {
                if (!UpdateChecker.ShouldShowPrompt)
                    return;

                // The prompt is marked as shown before the dialog opens, so an exception from the
                // dialog still counts as prompted for this session.
                UpdateChecker.MarkPromptedThisSession();
                var dialog = new UpdateAvailableDialog(
                    UpdateChecker.CurrentVersion,
                    UpdateChecker.LatestVersion,
                    UpdateChecker.LatestNotesUrl);
                dialog.ShowDialog();
                if (dialog.DownloadRequested)
                    OpenUrl("https://help.vendor.example/seating/getting-started/download/");
                else if (dialog.SkipVersion)
                    UpdateChecker.DismissLatestVersion();
            }
            catch (Exception ex)
            {
                // Update prompt errors are only logged so they can never block the license flow or
                // the command.
                PBLogger.LogCommands.LogWarning("UpdateChecker: prompt failed - " + ex.Message);
            }
        }
    }
}
