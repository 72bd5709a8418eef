/*
 * Shows an OK dialog titled "Show Calculations" whose message argument is the ribbon view model's
 * RibbonComboBox, and logs start and completion around it. Unlike the About and Help commands it
 * runs no trial prompt; any exception is logged, written to the console and returned as Failed.
 */
using Autodesk.Revit.Attributes;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.PBUtils.PBLogger;
using System;

namespace ELDALIA.PerformanceSeating.Revit.core
{
	[Transaction(TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class ShowCalculationsCommand : Autodesk.Revit.UI.IExternalCommand
	{
		public Autodesk.Revit.UI.Result Execute(
			Autodesk.Revit.UI.ExternalCommandData commandData,
			ref string message,
			Autodesk.Revit.DB.ElementSet elements)
		{
			try
			{
				LogCommands.LogCommandStart(GetPath());

				DialogOk.Show(RevitRibbonViewModel.Instance.RibbonComboBox, "Show Calculations", DialogImage.None);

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
			return typeof(ShowCalculationsCommand).Namespace + "." + nameof(ShowCalculationsCommand);
		}
	}
}
