/*
 * Duplicates a user-picked lineset in a Revit model a chosen number of times. Execute checks that
 * the document is a project and that the active view passes ViewCommands.IsViewValid, asks the
 * user to pick a lineset, then shows a dialog for spacing and quantity. The cancel handler sets a
 * flag that Execute reads once the dialog call returns. DuplicateLineset then copies the lineset
 * element in place inside one transaction, giving each copy a larger distance and the next
 * designation through the two parameter lookups. Each exit path logs completion and returns
 * Succeeded, Cancelled or Failed.
 */
using System;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.MVVMToolkit.DialogServices;
using ELDALIA.PerformanceRigging.Core.Commands.Helpers;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PBRevitUtils.Families;
using ELDALIA.PBRevitUtils.Parameters;
using LogCommands = ELDALIA.PBUtils.PBLogger.LogCommands;

namespace ELDALIA.PerformanceRigging.Core
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class CmdDuplicateLinesetsLegacy : IExternalCommand
    {
        /// <summary>
        /// Set in Execute before any other member reads it; DuplicateLineset uses it for the
        /// transaction and the copies.
        /// </summary>
        private Document? _doc;
        /// <summary>
        /// Set only by OptionCancel while the dialog is open, and checked right after ShowDialog
        /// returns.
        /// </summary>
        private bool _commandCancelled;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TrialPromptHelper.ShowIfNeeded();

            try
            {
                LogCommands.LogCommandStart(GetPath());
                UIDocument uidoc = commandData.Application.ActiveUIDocument;
                _doc = uidoc.Document;

                if (_doc.IsFamilyDocument)
                {
                    DialogOk.Show("This command is only available in a Revit Model.", "Error", DialogImage.StopSign);
                    LogCommands.LogInfo(GetPath() + " - Invalid Document Type for command execution");
                    LogCommands.LogCommandComplete(GetPath());
                    return Result.Failed;
                }

                if (!ViewCommands.IsViewValid(uidoc))
                {
                    DialogOk.Show("This command is only available in a Plan View.", "Error", DialogImage.StopSign);
                    LogCommands.LogInfo(GetPath() + " - Invalid View for command execution");
                    LogCommands.LogCommandComplete(GetPath());
                    return Result.Failed;
                }

                // Starting values handed to the dialog; both are replaced by what the dialog holds
                // once the user confirms.
                int qty = 1;
                double spacing = 1;
                Lineset?lineset = Lineset.UserSelectLineset(uidoc);
                if (lineset == null)
                {
                    LogCommands.LogInfo(GetPath() + " - User did not select a lineset");
                    LogCommands.LogCommandComplete(GetPath());
                    return Result.Failed;
                }

                // user inputs
                DialogService dialogService = RevitControlledApplication.GetDialogService();
                DuplicateLinesetDialogViewModel dialog = new DuplicateLinesetDialogViewModel(spacing, qty, "")
                {
                    Venue = lineset.Venue
                };
                dialog.OkClicked += OptionOk;
                dialog.CancelClicked += OptionCancel;
                // With no dialog service the call is skipped, no cancel event can fire, and the
                // view model's properties are read as they stand.
                dialogService?.ShowDialog(dialog);
                if (_commandCancelled)
                {
                    LogCommands.LogCommandComplete(GetPath());
                    return Result.Cancelled;
                }
                spacing = dialog.LinesetSpacingValue;
                // Quantity arrives as text; anything that does not parse as an int, such as "2.5"
                // or an empty string, stops the command before the model is touched.
                if (!int.TryParse(dialog.LinesetQty, out qty))
                {
                    DialogOk.Show("Please provide a quantity as an integer", "Input Error", DialogImage.Warning);
                    LogCommands.LogInfo(GetPath() + " - Invalid quantity input: " + dialog.LinesetQty);
                    LogCommands.LogCommandComplete(GetPath());
                    return Result.Failed;
                }

                // Duplicate lineset
                if (!DuplicateLineset(lineset, spacing, qty))
                {
                    DialogOk.Show("Lineset duplication failed", "Error", DialogImage.ErrorRed);
                    LogCommands.LogError(GetPath() + " - Lineset duplication failed");
                    LogCommands.LogCommandComplete(GetPath());
                    return Result.Failed;
                }

                LogCommands.LogCommandComplete(GetPath());
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Catches any exception not handled further down, including one thrown during the
                // lineset pick or the dialog, logs its message and ends as Failed.
                LogCommands.LogError(GetPath() + " - Exception during command execution: " + ex.Message);
                LogCommands.LogCommandComplete(GetPath());
                return Result.Failed;
            }
        }

        /// <summary>
        /// Returns false when any step throws. The using block then disposes the transaction
        /// without a commit, so Revit rolls back every copy made so far. A quantity of zero or less
        /// runs no iterations, commits an empty transaction and returns true.
        /// </summary>
        private bool DuplicateLineset(Lineset lineset, double spacing, int quantity)
        {
            try
            {
                using (Transaction t = new Transaction(_doc, "Duplicate Lineset"))
                {
                    t.Start();
                    // Distance and number are read once from the source, so each copy is offset
                    // from the original rather than from the previous copy.
                    double dist = lineset.Distance;
                    int number = lineset.Number;
                    // A zero translation puts every copy on top of the original; the copies differ
                    // only in the parameters set below.
                    XYZ loc = new XYZ(0, 0, 0);
                    for (int i = 1; i <= quantity; i++)
                    {
                        var newIds = ElementTransformUtils.CopyElement(_doc, lineset.LinesetElement.Id, loc);
                        Element newLineset = _doc.GetElement(newIds.First());
                        // Example: source distance 10, spacing 2 and quantity 3 give copies at 12,
                        // 14 and 16, and a source number of 5 gives designations "6", "7" and "8".
                        // If either lookup returns null, Set throws and the catch abandons the
                        // whole transaction.
                        GetDistanceParameter(newLineset).Set(dist + (spacing * i));
                        GetDesignationParameter(newLineset).Set(Convert.ToString(number + i));
                    }

                    t.Commit();
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the instance parameter bound to the shared parameter registered under
        /// LinesetDistanceGuid for this element. Returns null when no setting exists for the
        /// element or the instance lacks that parameter.
        /// </summary>
        private Parameter? GetDistanceParameter(Element e)
        {
            ParameterSetting? ps = RiggingSharedParameterSettings.GetParameterSetting(e, RiggingSharedParameterSettings.LinesetDistanceGuid);
            if (ps != null)
            {
                Parameter? instancePraram = FamilyCommands.GetInstanceParameter(e, ps.SharedParameterDefinition.Guid);
                if (instancePraram != null)
                {
                    return instancePraram;
                }
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetDistanceParameter, but for the setting under LinesetNameGuid, which
        /// receives the designation as text.
        /// </summary>
        private Parameter? GetDesignationParameter(Element e)
        {
            ParameterSetting? ps = RiggingSharedParameterSettings.GetParameterSetting(e, RiggingSharedParameterSettings.LinesetNameGuid);
            if (ps != null)
            {
                Parameter? instancePraram = FamilyCommands.GetInstanceParameter(e, ps.SharedParameterDefinition.Guid);
                if (instancePraram != null)
                {
                    return instancePraram;
                }
            }

            return null;
        }

        /// <summary>
        /// Needs no body, because Execute reads the dialog's values after ShowDialog returns and
        /// only cancellation has to be recorded.
        /// </summary>
        private void OptionOk(object? sender, EventArgs e)
        {
        }

        private void OptionCancel(object? sender, EventArgs e)
        {
            _commandCancelled = true;
        }

        /// <summary>
        /// Builds the fully qualified class name that tags every log entry for this command.
        /// </summary>
        public static string GetPath()
        {
            return typeof(CmdDuplicateLinesetsLegacy).Namespace + ".CmdDuplicateLinesetsLegacy";
        }
    }
}
