/*
 * Runs the venue dialog inside one Revit transaction on the current document and commits its
 * changes once it returns. On any exception it logs the error, rolls back and rethrows, so the
 * completion log entry follows only success.
 */
using Autodesk.Revit.DB;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.PBUtils;
using PBLogger = ELDALIA.PBUtils.PBLogger;
using System;


namespace ELDALIA.PerformanceSeating.Revit.core
{
    public class VenueDialogCommand : BaseWrappedCommand
    {
        public override void Execute()
        {
            PBLogger.LogCommands.LogCommandStart(GetMethod());
            using (Transaction trans = new Transaction(RevitDocument.CurrentDocument))
            {
                try
                {
                    trans.Start("Venue Dialog Updates");
                    OpenVenueDialog venueDialog = new OpenVenueDialog();

                    venueDialog.Execute();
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
