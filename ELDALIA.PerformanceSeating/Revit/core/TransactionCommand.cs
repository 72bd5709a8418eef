/*
 * Shows the gap length from the seat properties view model in an information dialog, wrapped in a
 * Revit transaction that is then committed. Errors are logged, a started transaction is rolled
 * back and the exception is rethrown; the completion log line follows only a normal return.
 */
using ELDALIA.MVVMToolkit.Dialogs;
using System;
using Autodesk.Revit.DB;
using ELDALIA.PBUtils;
using PBLogger = ELDALIA.PBUtils.PBLogger;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    public class TransactionCommand : BaseWrappedCommand
    {
        public override void Execute()
        {
            PBLogger.LogCommands.LogCommandStart(GetMethod());
            using (Transaction trans = new Transaction(RevitDocument.CurrentDocument))
            {
                try
                {
                    trans.Start("Transaction Name");

                    // The value is concatenated as stored, with no formatting or units added.
                    var gapLength = SeatPropertiesPageViewModel.CurrentViewModel.AddGapLength;
                    string message = "Real Gap Length: " + gapLength;

                    DialogOk.Show(message, "Transaction Command", DialogImage.Information);


                    trans.Commit();
                }
                catch (Exception exception)
                {
                    PBLogger.LogCommands.LogError(GetMethod(), exception);

                    Console.WriteLine(exception);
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
