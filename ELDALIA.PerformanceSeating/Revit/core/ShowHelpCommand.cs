/*
 * Opens the add-in's help URL after the same trial prompt the About command uses:
 * NavigateToLicense opens the settings on the license tab and Aborted simply stops, and both
 * return Cancelled. Any exception, including a failed launch, is logged, written to the console
 * and returned as Failed.
 */
using Autodesk.Revit.Attributes;
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using System;

namespace ELDALIA.PerformanceSeating.Revit.core
{
	[Transaction(TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class ShowHelpCommand : Autodesk.Revit.UI.IExternalCommand
	{
		const string _helpTopic = "Welcome.htm";

		string _helpPath = global::PerformanceSeating.Seating.Revit.SupportFileSettings.GetHelpFilePath(RevitControlledApplication.GetCurrentApplication().ControlledApplication);

		public Autodesk.Revit.UI.Result Execute(
			Autodesk.Revit.UI.ExternalCommandData commandData,
			ref string message,
			Autodesk.Revit.DB.ElementSet elements)
		{
			try
			{
				LogCommands.LogCommandStart(GetPath());

				TrialPromptOutcome trial = TrialPromptHelper.ShowIfNeeded();
				if (trial == TrialPromptOutcome.NavigateToLicense)
				{
					TrialPromptHelper.OpenSettingsToLicenseTab(commandData, GetPath());
					return Autodesk.Revit.UI.Result.Cancelled;
				}
				if (trial == TrialPromptOutcome.Aborted)
				{
					return Autodesk.Revit.UI.Result.Cancelled;
				}

				// Open the help URL in the default browser
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
				{
					FileName = RevitSystemSettings.HelpUrl.AbsoluteUri,
					UseShellExecute = true
				});

				// Reached only once the shell has accepted the URI; with UseShellExecute set, the
				// shell hands the absolute URI to its registered handler instead of treating it as
				// a program path.
				LogCommands.LogCommandComplete(GetPath());

				return Autodesk.Revit.UI.Result.Succeeded;
			}
			catch (Exception ex)
			{
				LogCommands.LogError(GetPath(), ex);
				Console.WriteLine(ex);
				return Autodesk.Revit.UI.Result.Failed;
			}
		}

		public static string GetPath()
		{
			return typeof(ShowHelpCommand).Namespace + "." + nameof(ShowHelpCommand);
		}
	}
}
