/*
 * Runs the plan area dialog inside one Revit transaction on the current document and commits
 * whatever it changed once it returns. On any exception it logs the error, rolls back and
 * rethrows, so the completion log entry follows only success.
 */
using Autodesk.Revit.DB;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.PBUtils;
using PBLogger = ELDALIA.PBUtils.PBLogger;
using System;


namespace ELDALIA.PerformanceSeating.Revit.core
{
    public class PlanAreaDialogCommand : BaseWrappedCommand
    {
        public override void Execute()
        {
            PBLogger.LogCommands.LogCommandStart(GetMethod());
            using (Transaction trans = new Transaction(RevitDocument.CurrentDocument))
            {
                try
                {
                    trans.Start("Seating Section Dialog Updates");
                    OpenPlanAreaDialog planAreaDialog = new OpenPlanAreaDialog();

                    planAreaDialog.Execute();
                    trans.Commit();
                }
                catch (Exception exception)
                {
                    PBLogger.LogCommands.LogError(GetMethod(), exception);
                    Console.WriteLine(exception);
                    // HasStarted guards the rollback for the case where Start itself threw.
                    if (trans.HasStarted())
                        trans.RollBack();
                    trans.Dispose();
                    throw;
                }
            }

            PBLogger.LogCommands.LogCommandComplete(GetMethod());
        }
    }
}
