/*
 * Revit external command that runs a row update inside one manual transaction and maps its outcome
 * to a Revit Result. Execute opens the transaction named by Name, turns off seat location tracking
 * and calls Run; subclasses override Name, Run and TransactionEnded to reuse the same wrapper. Run
 * returning true commits, false rolls back as Failed, null rolls back as Cancelled. Tracking is
 * turned back on and TransactionEnded is called once the inner block ends, whatever the outcome.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.PBUtils;
using PBLogger = ELDALIA.PBUtils.PBLogger;
using PerformanceSeating.Seating;
using PerformanceSeating.Seating.Revit;

namespace ELDALIA.PerformanceSeating.Revit.core

{
    /// <summary>
    /// Updates the selected row within a single transaction.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class UpdateRowCommand : IExternalCommand
    {
        /// <summary>
        /// Built from the namespace and nameof, so it always names this class, never a subclass.
        /// </summary>
        public static string GetPath()
        {
            return typeof(UpdateRowCommand).Namespace + "." + nameof(UpdateRowCommand);
        }

        /// <summary>The transaction's and the error dialog's name; commands made this way override it.</summary>
        protected virtual string Name => "Update Row";

        /// <summary>The command's work inside the transaction: true commits, false fails, null cancels.</summary>
        protected virtual bool? Run(UIDocument uiDoc)
        {
            var updateRowManager = new UpdateRowManager(uiDoc);

            // Call the Execute method that can handle transactions
            return updateRowManager.Execute();
        }

        /// <summary>Runs once the transaction has ended, committed or not; commands made this way override it.</summary>
        protected virtual void TransactionEnded()
        {
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            PBLogger.LogCommands.LogCommandStart(GetType().FullName);

            try
            {
                var uiDoc = commandData.Application.ActiveUIDocument;

    
                // Start transaction
                using (Transaction trans = new Transaction(uiDoc.Document, Name))
                {
                    try
                    {
                        trans.Start();

                        // Suppress seat location tracking for this component-only modification
                        SeatLocationUpdater.IsSuppressed = true;

                        var success = Run(uiDoc);

                        // Handle nullable bool comparison explicitly
                        if (success == null)
                        {
                            trans.RollBack();
                            PBLogger.LogCommands.LogCommandCancel(GetType().FullName);
                            return Result.Cancelled;
                        }
                        else if (success == false)
                        {
                            trans.RollBack();
                            PBLogger.LogCommands.LogCommandCancel(GetType().FullName);
                            return Result.Failed;
                        }

                        trans.Commit();
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        // A user cancel raised as this Revit exception ends as Cancelled without
                        // showing the error dialog.
                        trans.RollBack();
                        PBLogger.LogCommands.LogCommandCancel(GetType().FullName);
                        return Result.Cancelled;
                    }
                    catch (Exception ex)
                    {
                        // Other exceptions are shown to the user with the command name and
                        // reported as Failed; the message out-parameter is left unchanged here.
                        PBLogger.LogCommands.LogError(GetType().FullName, ex);
                        trans.RollBack();
                        Console.WriteLine(ex);
                        DialogOk.Show("An error occurred during " + Name + ": " + ex.Message, Name + " Error",
                            DialogImage.Error);
                        return Result.Failed;
                    }
                    finally
                    {
                        // Reset in finally so no return or exception in the try leaves tracking
                        // suppressed.
                        SeatLocationUpdater.IsSuppressed = false;
                        TransactionEnded();
                    }
                }

                // Reached only after a commit, since every other inner path returns before this
                // point.
                PBLogger.LogCommands.LogCommandComplete(GetType().FullName);

            }
            catch (Exception exception)
            {
                // Covers failures outside the inner try, such as a missing active document or a
                // throw from the finally block, and passes the message back to Revit.
                PBLogger.LogCommands.LogError(GetType().FullName, exception);
                message = exception.Message;
                return Result.Failed;
            }
            
            return Result.Succeeded;
        }
    }
}
