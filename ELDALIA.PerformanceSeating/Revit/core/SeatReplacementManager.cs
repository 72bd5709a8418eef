/*
 * Runs the Replace Seats command from selection to result summary: the validator collects seats
 * and groups them into rows, a modal dialog gathers options, the calculator computes a layout for
 * each row, and the placer rebuilds each row that calculated successfully. The per-row results
 * from calculation are matched back to their row data by row UniqueId, so the placer receives
 * every existing seat of that row to delete. A row that fails at either stage stays in the result
 * list as a failed entry, so the closing summary reports every calculated row. The return value
 * has three states: null for cancellation, false when no row succeeded, and true when at least one
 * row was placed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using ELDALIA.PerformanceSeating.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Orchestrates the Replace Seats workflow: validation, UI, calculation, and placement.
    /// Coordinates between SeatReplacementValidator, SeatReplacementCalculator, and SeatReplacementPlacer.
    /// </summary>
    public class SeatReplacementManager
    {
        private readonly UIDocument _uidoc;
        private readonly Document _doc;

        public SeatReplacementManager(UIDocument uidoc)
        {
            _uidoc = uidoc;
            _doc = uidoc.Document;
        }

        // ================================================================
        // EXECUTE
        // ================================================================

        /// <summary>
        /// Executes the full replacement workflow.
        /// Returns true if at least one row was replaced, null if cancelled, false if failed.
        /// </summary>
        public bool? Execute()
        {
            LogCommands.LogVerbose(LogPath, "=== Replace Seats: Starting ===");

            // Phase 1: Seat Selection
            var validator = new SeatReplacementValidator(_uidoc);
            var selectedSeats = validator.GetSelectedSeats();

            // A null here also covers a pre-selection that held no valid seats; the validator has
            // already shown an error for that case, so it is reported as a cancellation rather
            // than a failure.
            if (selectedSeats == null || selectedSeats.Count == 0)
            {
                LogCommands.LogVerbose(LogPath, "Phase 1: User cancelled or no seats selected");
                return null;
            }

            LogCommands.LogVerbose(LogPath, $"Phase 1: {selectedSeats.Count} seat(s) selected");

            // Group by row and validate
            var rowData = validator.BuildRowData(selectedSeats);
            // The validator returns null when schema data can't be read, or when every row was
            // dropped because it had no seats, had no focus point, or its selected seats were all
            // user-locked.
            if (rowData == null || rowData.Count == 0)
            {
                LogCommands.LogVerbose(LogPath, "Phase 1: BuildRowData returned null/empty");
                // Validator already showed appropriate error message
                return false;
            }

            LogCommands.LogVerbose(LogPath, $"Phase 1: {rowData.Count} row(s) identified");

            // Phase 2: Parameter Panel
            var viewModel = new ReplaceSeatViewModel(_doc, selectedSeats.Count, rowData.Count);
            var dialogResult = ShowDialog(viewModel);
            // Both false and null from the dialog count as cancellation; only an explicit true
            // continues.
            if (dialogResult != true)
            {
                LogCommands.LogVerbose(LogPath, "Phase 2: User cancelled dialog");
                return null;
            }

            var replacementType = viewModel.SelectedSeatType;
            var adjustWidths = viewModel.AdjustWidthsToFit;
            var preserveRowParity = viewModel.PreserveRowParity;
            var allowSeatCountChange = viewModel.AllowSeatCountChange;

            // A missing type after OK is treated as a failure, not a cancellation, so the command
            // reports false.
            if (replacementType == null)
            {
                LogCommands.LogVerbose(LogPath, "Phase 2: No replacement type selected");
                return false;
            }

            // The gap is the default for the document's display units: metric documents get the
            // metric default, and every other unit system falls back to imperial.
            double addedWidthPerSeat = SeatGapData.GetDefault(
                _doc.DisplayUnitSystem == DisplayUnit.METRIC
                    ? UnitSystem.Metric
                    : UnitSystem.Imperial).GapDistance;

            // Lengths are in Revit internal feet, so multiplying by 12 logs inches; for example, a
            // 0.25 ft gap logs as 3.00".
            LogCommands.LogVerbose(LogPath,
                $"Phase 2: Replacement={replacementType.FamilyName} : {replacementType.TypeName}, " +
                $"AdjustWidths={adjustWidths}, PreserveRowParity={preserveRowParity}, " +
                $"AllowSeatCountChange={allowSeatCountChange}, " +
                $"AddedWidth(gap)={addedWidthPerSeat * 12.0:F2}\"");

            // Phase 3: Calculation — process each row
            var calculator = new SeatReplacementCalculator(
                _doc, replacementType, adjustWidths, addedWidthPerSeat,
                preserveRowParity, allowSeatCountChange);

            // The calculator is created once and shares the same options across all rows; results
            // are added in the same order as rowData.
            var results = new List<SeatReplacementResult>();

            foreach (var row in rowData)
            {
                LogCommands.LogVerbose(LogPath,
                    $"Phase 3: Calculating row '{row.RowReference.RowIdentifier?.Description ?? "Unknown"}' " +
                    $"({row.Seats.Count} seats, {row.SelectedIndices.Count} selected, " +
                    $"RowLength={row.RowLength * 12.0:F2}\")");

                var result = calculator.Calculate(row);
                results.Add(result);

                LogCommands.LogVerbose(LogPath,
                    $"Phase 3: Row result - Success={result.Success}, " +
                    (!result.Success ? "Error=" + result.ErrorMessage : $"Replaced={result.SeatsReplaced}, Consumed={result.AdditionalSeatsConsumed}, FinalSeats={result.TotalSeatsInRow}"));
            }

            // Check for any successful calculations
            if (results.All(r => !r.Success))
            {
                // When every row fails, nothing has been deleted or placed, but the summary still
                // shows each row's error message.
                LogCommands.LogVerbose(LogPath, "Phase 3: All rows failed calculation");
                ShowResultsSummary(results);
                return false;
            }

            // Phase 4: Execution — place replacement seats
            var placer = new SeatReplacementPlacer(_doc);

            // Get RowCalcParameters for elevation setup
            var rowCalcParameters = RowCalcParameters.FromUserDefaultsForElevation();

            // finalResults keeps the order of results, so the summary lists rows in the order they
            // were calculated.
            var finalResults = new List<SeatReplacementResult>();

            foreach (var result in results)
            {
                if (!result.Success)
                {
                    finalResults.Add(result);
                    continue;
                }

                // Find matching row data
                var matchingRowData = rowData.FirstOrDefault(r =>
                    r.RowReference.UniqueId == result.RowReference.UniqueId);

                // The validator groups seats by RowReference.UniqueId, so each row data has a
                // distinct id and at most one can match.
                if (matchingRowData == null)
                {
                    finalResults.Add(SeatReplacementResult.Failed(
                        result.RowReference, result.RowDescription,
                        "Internal error: could not find row data for placement"));
                    continue;
                }

                LogCommands.LogVerbose(LogPath,
                    $"Phase 4: Placing row '{result.RowDescription}' - " +
                    $"deleting {matchingRowData.Seats.Count} existing, placing {result.TotalSeatsInRow} new");

                // The placer deletes every seat in the row, not only the selected ones, then
                // places the full calculated list. It returns false instead of throwing, so one
                // row's failure doesn't stop the rows after it.
                bool success = placer.PlaceReplacementRow(
                    result, matchingRowData.Seats, rowCalcParameters);

                if (success)
                {
                    LogCommands.LogVerbose(LogPath,
                        $"Phase 4: Row '{result.RowDescription}' placed successfully");
                    finalResults.Add(result); // Keep original result (already has counts)
                }
                else
                {
                    LogCommands.LogVerbose(LogPath,
                        $"Phase 4: Row '{result.RowDescription}' FAILED placement");
                    // The calculated result is replaced with a failed one, so the summary doesn't
                    // report seat counts for a row that was never placed.
                    finalResults.Add(SeatReplacementResult.Failed(
                        result.RowReference, result.RowDescription,
                        "Failed to place replacement seats. See log for details."));
                }
            }

            // Phase 5: Results Summary
            int successCount = finalResults.Count(r => r.Success);
            // This count includes skipped results, whereas the summary's failure count excludes
            // them, so the log and the dialog can differ when rows are skipped.
            int failCount = finalResults.Count(r => !r.Success);

            LogCommands.LogVerbose(LogPath,
                $"=== Replace Seats: Complete - {successCount} succeeded, {failCount} failed ===");

            ShowResultsSummary(finalResults);

            // One placed row is enough to return true, even if other rows failed.
            return finalResults.Any(r => r.Success);
        }

        /// <summary>
        /// Shows the replacement dialog; a method of its own, so the workflow above runs up to it
        /// where the dialog's window type can't be loaded.
        /// </summary>
        private static bool? ShowDialog(ReplaceSeatViewModel viewModel)
        {
            var view = new ReplaceSeatView(viewModel);
            return view.ShowDialog();
        }

        /// <summary>
        /// Shows a summary dialog with the results of the replacement operation.
        /// </summary>
        private void ShowResultsSummary(IList<SeatReplacementResult> results)
        {
            var sb = new StringBuilder();
            int successCount = results.Count(r => r.Success);
            // Skipped results are counted as neither success nor failure. Only real failures
            // change the icon and title: for example, two successes and one skip still show
            // Information with "Complete".
            int failCount = results.Count(r => !r.Success && !r.Skipped);
            int skipCount = results.Count(r => r.Skipped);

            sb.AppendLine($"{successCount} of {results.Count} row(s) processed successfully.");
            if (skipCount > 0)
                sb.AppendLine($"{skipCount} row(s) skipped.");
            sb.AppendLine();

            foreach (var result in results)
            {
                if (result.Success)
                {
                    string line = $"Row {result.RowDescription}: Replaced {result.SeatsReplaced} seat(s).";
                    // The removed-seats note appears only when the calculation consumed
                    // neighbouring seats; a count of zero leaves it out.
                    if (result.AdditionalSeatsConsumed > 0)
                        line += $" {result.AdditionalSeatsConsumed} additional seat(s) removed.";
                    line += $" {result.TotalSeatsInRow} total seats.";
                    sb.AppendLine(line);
                }
                else if (result.Skipped)
                {
                    sb.AppendLine($"Row {result.RowDescription}: Skipped - {result.ErrorMessage}");
                }
                else
                {
                    sb.AppendLine($"Row {result.RowDescription}: FAILED - {result.ErrorMessage}");
                }
            }

            var icon = failCount > 0
                ? DialogImage.Warning
                : DialogImage.Information;

            string title = failCount > 0
                ? "Replace Seats - Partial"
                : "Replace Seats - Complete";

            DialogOk.Show(sb.ToString(), title, icon);
        }

        /// <summary>
        /// The class's full type name is used as the log category for every verbose message in this
        /// class.
        /// </summary>
        private static readonly string LogPath = typeof(SeatReplacementManager).FullName;
    }
}
