using Autodesk.Revit.Attributes;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating.Revit;
using System;

namespace ELDALIA.PerformanceSeating.Revit.core
{
	[Transaction(TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class ShowAboutCommand : Autodesk.Revit.UI.IExternalCommand
	{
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

				AboutLogSettings logSettings = new AboutLogSettings
				{
					LogFilePath = global::PerformanceSeating.Seating.Revit.SupportFileSettings.GetLogFilePath(),
					LoggingEnabled = LogCommands.GetIsLoggingEnabled(),
					VerboseLoggingEnabled = LogCommands.GetIsVerbose()
				};

				About about = new About("Performance Seating", RevitControlledApplication.GetAddinVersion(), RevitSystemSettings.Copyright, logSettings)
				{
					Licensee = RevitSystemSettings.License,
					CustomTag1 = "Minimum Seat Family Version:",
					CustomValue1 = RevitSystemSettings.MinimumSeatFamilyVersion,
					CustomTag2 = "Minimum Focus Point Family Version: ",
					CustomValue2 = RevitSystemSettings.MinimumFPFamilyVersion
				};

				about.Show();

				// Save verbose logging setting
				RevitSystemSettings.SetVerboseLogging(about.VerboseLoggingChecked);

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
			// Yields the namespace-qualified class name,
			// ELDALIA.PerformanceSeating.Revit.core.ShowAboutCommand, which tags the start,
			// completion and error log entries.
			return typeof(ShowAboutCommand).Namespace + "." + nameof(ShowAboutCommand);
		}
	}
}
