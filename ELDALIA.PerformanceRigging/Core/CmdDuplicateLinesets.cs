using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ELDALIA.PerformanceRigging.Core;
using ELDALIA.PerformanceRigging.Core.Commands.Helpers;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PBRevitUtils.Parameters;
using ELDALIA.PBUtils;
using PBLogger = ELDALIA.PBUtils.PBLogger;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.MVVMToolkit.DialogServices;
using System;
using System.Collections.Generic;
using System.Linq;
using ELDALIA.PBRevitUtils.Families;



namespace ELDALIA.PerformanceRigging.Core
{
    /// <summary>
    /// Manual mode is required because the command opens its own Transaction in DuplicateLineset.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class CmdDuplicateLinesets:IExternalCommand
    {

        private Document _doc;
        /// <summary>
        /// The command is cancelled only when OptionCancel sets this flag. It must start false so
        /// the command proceeds after OK or when no dialog is shown.
        /// </summary>
        private bool _commandCancelled = false;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // This runs outside the try block, so an exception from it is not logged by the catch
            // below.
            TrialPromptHelper.ShowIfNeeded();
            try
            {
                PBLogger.LogCommands.LogCommandStart(GetPath());

                UIDocument uidoc = commandData.Application.ActiveUIDocument;
                _doc = uidoc.Document;

                //1.  Validate Document Type
                if (_doc.IsFamilyDocument)
                {
                    DialogOk.Show("This command is only available in a Revit Model.", "Error", DialogImage.ErrorSingle);
                    PBLogger.LogCommands.LogInfo(GetPath() + " - Invalid Document Type for command execution");
                    PBLogger.LogCommands.LogCommandComplete(GetPath());
                    return Result.Failed;
                }

                // 2. Validate View Type
                if (!ViewCommands.IsViewValid(uidoc))
                {
                    DialogOk.Show("This command is only available in a Model View.", "Error", DialogImage.ErrorSingle);
                    PBLogger.LogCommands.LogInfo(GetPath() + " - Invalid View for command execution");
                    PBLogger.LogCommands.LogCommandComplete(GetPath());
                    return Result.Failed;
                }              

                // Create default values
                int quantity = 1;
                // Both values are only the initial values shown in the dialog. The user's input
                // replaces them.
                double spacing = 1.0;

                // 3. Select a lineset
                Lineset lineset = Lineset.UserSelectLineset(uidoc);
                // A null result means no lineset was picked.
                if (lineset == null)
                {
                    PBLogger.LogCommands.LogInfo(GetPath() + " - User did not select a lineset");
                    PBLogger.LogCommands.LogCommandComplete(GetPath());
                    return Result.Failed;
                }

                // if no locator before we attempt to duplicate, warn user with dialog and bail.
                if (LinesetLocator.GetLocator(lineset) == null)
                {
                    DialogOk.Show("Please select a reference plane to associate with the lineset before proceeding.", "Error", DialogImage.InformationSingle);
                    PBLogger.LogCommands.LogError(GetPath() + " - No locator found for lineset: " + lineset.LinesetElement.Name);
                    PBLogger.LogCommands.LogCommandComplete(GetPath());
                    return Result.Failed;
                }

                // Prompt the user
                // 4. Create a dialog service for the user interface
                DialogService dialogService = RevitControlledApplication.GetDialogService();

                // 5. Create an input dialog view model, and pass into the dialog service to present to the user
                DuplicateLinesetDialogViewModel vm = new DuplicateLinesetDialogViewModel(spacing, quantity, "");
                vm.Venue = lineset.Venue;
                // OK needs no action because the values are read from the view model after the
                // dialog closes.
                vm.OkClicked += OptionOk;
                vm.CancelClicked += OptionCancel;
                // Without a dialog service no dialog is shown, and the view model's initial values
                // are used as if the user had confirmed them.
                if(dialogService != null)
                {
                    dialogService.ShowDialog<DuplicateLinesetDialogViewModel>(vm);
                }
               

                // if cancelled bail
                if (_commandCancelled == true)
                {
                    PBLogger.LogCommands.LogInfo(GetPath() + " - Command cancelled by user");
                    PBLogger.LogCommands.LogCommandComplete(GetPath());
                    return Result.Cancelled;
                }

                // collect user entered values
                spacing = vm.LinesetSpacingValue;

                string qty = vm.LinesetQty;
                int parsedQuantity;
                // TryParse accepts zero and negative numbers. A quantity below 1 makes the loop
                // run no iterations, so DuplicateLineset reports failure.
                if (int.TryParse(qty, out parsedQuantity))
                {
                    quantity = parsedQuantity;
                }
                else
                {
                    DialogOk.Show("Please provide a quantity as an integer", "Input Error", DialogImage.WarningSingle);
                    PBLogger.LogCommands.LogInfo(GetPath() + " - Invalid quantity input: " + qty);
                    PBLogger.LogCommands.LogCommandComplete(GetPath());
                    return Result.Failed;
                }

                // 6. duplicate the lineset.
                bool success = DuplicateLineset(lineset, spacing, quantity);
                // Each exit path calls LogCommandComplete, so every logged start has a matching
                // completion.
                if (success)
                {
                    PBLogger.LogCommands.LogCommandComplete(GetPath());
                    return Result.Succeeded;
                }
                else
                {
                    DialogOk.Show("Lineset duplication failed", "Error", DialogImage.InformationSingle);
                    PBLogger.LogCommands.LogError(GetPath() + " - Lineset duplication failed");
                    PBLogger.LogCommands.LogCommandComplete(GetPath());
                    return Result.Failed;
                }
            }
                
               
           
            catch (Exception ex)
            {
                // The exception message is logged but not shown to the user.
                PBLogger.LogCommands.LogError(GetPath() + " - Exception during command execution: " + ex.Message);
                PBLogger.LogCommands.LogCommandComplete(GetPath());
                return Result.Failed;
            }

           
        }

        /// <summary>
        /// Duplicates the provided lineset to the designated quantity and spacing
        /// </summary>
        /// <param name="lineset"></param>
        /// <param name="spacing"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        private bool DuplicateLineset(Lineset lineset, double spacing, int quantity)
        {
            bool updaterOn = UpdaterTriggers.RelocateLinesetUpdaterOn;
            try
            { 

            PBLogger.LogCommands.LogVerbose("Duplicate Lineset Initiated...");

            // Check the status of the lineset updater, and disable if it is on
            // The updater is disabled while copying, so it does not react to the new elements and
            // their parameter changes inside this transaction.
            if (updaterOn)
            {
                UpdaterTriggers.DisableUpdaters();
            }
            
            
            List<Element> linesetElements = new List<Element>();

             // create transaction
            using (Transaction t = new Transaction(_doc))
            {
                // All copies are made in one transaction, giving a single undo step. If an
                // exception occurs before Commit, disposing the transaction rolls back every copy.
                t.Start("Duplicate Lineset");
                PBLogger.LogCommands.LogVerbose("Transaction Started for Duplicate Lineset");

                // get starting values
                double baseDistance = lineset.Distance;
                // Base values are captured once, so each copy is offset from the original lineset
                // and not from the previous copy.
                int baseNumber = lineset.Number;

                // Get locator
                LinesetLocator locator = LinesetLocator.GetLocator(lineset);
                XYZ transalation = new XYZ(0, 0, 0);

                // Starting at 1 places the first copy one spacing away from the original. With
                // base distance 10.0, spacing 1.5 and quantity 3, the copies sit at 11.5, 13.0 and
                // 14.5.
                for (int i = 1; i <= quantity; i++)
                {
                    // Get translation
                    double newDistance = baseDistance + (spacing * i);
                    // The translation is always measured from the original's distance, because the
                    // original never moves. A negative spacing places copies on the other side.
                    transalation = locator.GetTranslation(lineset.Distance, newDistance);

                    // Duplicate element
                    ICollection<ElementId> ids = ElementTransformUtils.CopyElement(_doc, lineset.LinesetElement.Id, transalation);

                    // Update element parameters
                    Element newElement = _doc.GetElement(ids.First());
                    // This returns null when the copy lacks the distance parameter. The Set call
                    // below then throws, and the whole transaction rolls back.
                    Parameter newDistanceParameter = GetDistanceParameter(newElement);
                    double dist = baseDistance + (spacing * i);
                    newDistanceParameter.Set(dist);

                    // Update number parameter
                    Parameter numberParameter = GetDesignationParameter(newElement);
                    // Numbers are stored as text and continue from the original, so a base of 12
                    // gives "13", "14" and so on. Nothing checks whether these numbers are already
                    // used by other linesets.
                    numberParameter.Set(Convert.ToString(baseNumber + i));

                    // Add to the collection of new elements
                    linesetElements.Add(newElement);

                }

                PBLogger.LogCommands.LogVerbose("Lineset Elements Duplicated: " + linesetElements.Count.ToString());

                t.Commit();
            }

            // turn the updater back on
            if (updaterOn)
            {
                // The updater is turned back on only if it was on before, which restores the
                // previous state.
                UpdaterTriggers.EnableUpdaters(_doc);
            }

            // ensure new lineset elements were returned
            if (linesetElements.Count == 0)
            {
                // This happens only when quantity is below 1.
                return false;
            }

            }
            catch(Exception ex)
            {
                PBLogger.LogCommands.LogError(GetPath() + " - Exception during lineset duplication: " + ex.Message);
                // a failed copy turns the updater back on too
                if (updaterOn)
                {
                    UpdaterTriggers.EnableUpdaters(_doc);
                }
                return false;
            }

            return true;
        }


        /// <summary>
        /// Retreives the distance parameter from a lineset element
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private Parameter GetDistanceParameter(Element e)
        {
            // Retrieve the shared parametrs used for the lineset distance
            ParameterSetting ps = RiggingSharedParameterSettings.GetParameterSetting(e, RiggingSharedParameterSettings.LinesetDistanceGuid);
            if (ps != null)
            {
                // Returns null if the element has no matching shared parameter setting or no
                // instance parameter with that GUID.
                Parameter p = FamilyCommands.GetInstanceParameter(e, ps.SharedParameterDefinition.Guid);

                if (p != null)
                {
                    return p;
                }
            }

            return null;
        }


        /// <summary>
        /// Retreives the designation parameter from an instance element
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private Parameter GetDesignationParameter(Element e)
        {
            // Retrieve the shared parametrs used for the lineset number
            ParameterSetting ps = RiggingSharedParameterSettings.GetParameterSetting(e, RiggingSharedParameterSettings.LinesetNumberGuid);
            if (ps != null)
            {
                // Same lookup as the distance parameter, but using the lineset number GUID.
                Parameter p = FamilyCommands.GetInstanceParameter(e, ps.SharedParameterDefinition.Guid);

                if (p != null)
                {
                    return p;
                }
            }

            return null;
        }

        /// <summary>
        /// Handles the OK click of the dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OptionOk(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Set the flag when command is cancelled
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OptionCancel(object sender, EventArgs e)
        {
            // This flag is the only way Execute learns that the dialog was cancelled.
            _commandCancelled = true;
        }

        /// <summary>
        /// Get the path to this class and namespace
        /// </summary>
        /// <returns></returns>
        public static string GetPath()
        {
            // The class name is written as a literal, so renaming the class requires updating this
            // string, which the ribbon uses as the command path.
            return typeof(CmdDuplicateLinesets).Namespace + "." + "CmdDuplicateLinesets";
        }
    }
}
