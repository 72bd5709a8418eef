/*
 * Runs the Update Row workflow on selected seats. The validator turns the selection into per-row
 * data, and each row is classified by comparing its seat widths plus a standard allowance with the
 * row length. Rows that no longer fit are recalculated with options chosen in a dialog, while rows
 * that still fit are re-placed with the same seats. Both kinds go through one placer, and all
 * outcomes feed a final summary dialog and the return value. Lengths are in feet and are logged in
 * inches.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using ELDALIA.PerformanceSeating.UI;

namespace ELDALIA.PerformanceSeating.Revit.core
{
	/// <summary>
	/// Holds one UI document and its Document for a single Execute run; nothing else is kept
	/// between calls.
	/// </summary>
	public class UpdateRowManager
	{
		#region Fields
		/// <summary>
		/// The full type name, used as the source tag on every verbose log entry of the workflow.
		/// </summary>
		private static readonly string LogPath = typeof(UpdateRowManager).FullName;
		private readonly UIDocument _uidoc;
		private readonly Document _doc;
		#endregion

		#region Constructors
		public UpdateRowManager(UIDocument uidoc)
		{
			_uidoc = uidoc;
			_doc = uidoc.Document;
		}
		#endregion

		/// <summary>
		/// Executes the update row workflow.
		/// Validates selection, presents dialog, and processes replacements.
		/// </summary>
		public bool? Execute()
		{
			// Returns null when nothing is selected or the options dialog is cancelled, false when
			// no rows can be built from the selection, and otherwise true if at least one row was
			// respaced or placed.
			LogCommands.LogVerbose(LogPath, "=== Update Row: Starting ===");

			SeatReplacementValidator validator = new SeatReplacementValidator(_uidoc);

			// Phase 1: Get and validate selection
			IList<FamilyInstance> selectedSeats = validator.GetSelectedSeats();

			// A null or empty selection is treated as a cancellation, hence null rather than
			// false.
			if (selectedSeats == null || selectedSeats.Count == 0)
			{
				LogCommands.LogVerbose(LogPath, "Phase 1: User cancelled or no seats selected");
				return null;
			}

			LogCommands.LogVerbose(LogPath, $"Phase 1: {selectedSeats.Count} seat(s) selected");

			IList<ReplacementRowData> rowsData = validator.BuildRowData(selectedSeats);

			if (rowsData == null || rowsData.Count == 0)
			{
				LogCommands.LogVerbose(LogPath, "Phase 1: BuildRowData returned null/empty");
				return false;
			}

			LogCommands.LogVerbose(LogPath, $"Phase 1: {rowsData.Count} row(s) identified");

			// Phase 2: Classify rows - fit, shrink, or expand
			List<ReplacementRowData> respaceRows = new List<ReplacementRowData>();
			List<ReplacementRowData> adjustRows = new List<ReplacementRowData>();
			Dictionary<string, double> rowExcessDistances = new Dictionary<string, double>();

			foreach (ReplacementRowData rowData in rowsData)
			{
				string rowDesc = rowData.RowReference.RowIdentifier?.Description ?? "Unknown";

				// Calculate total seat width with standard add inflation
				double standardAddLength = GetStandardAddLength(rowData.Seats.First());
				// Only the first seat's type supplies the standard allowance for the whole row;
				// First and the later Min both throw if a row arrives with no seats.
				double totalSeatWidth = standardAddLength;

				foreach (ExistingSeatData seat in rowData.Seats)
				{
					totalSeatWidth += seat.TotalWidth;
				}

				// Classify based on tolerance
				double tolerance = System.Math.Pow(10, -SystemSettings.PlanRound);
				double excessDistance = totalSeatWidth - rowData.RowLength;
				double shortfallDistance = rowData.RowLength - totalSeatWidth;

				LogCommands.LogVerbose(LogPath, $"Phase 2: Row '{rowDesc}' - {rowData.Seats.Count} seats, " +
					$"TotalWidth={totalSeatWidth * 12.0:F2}\", RowLength={rowData.RowLength * 12.0:F2}\", " +
					$"Excess={excessDistance * 12.0:F2}\"");

				// Example: RowLength 10.0 ft with five 1.75 ft seats and a 0.1 ft allowance totals
				// 8.85 ft, a shortfall of 1.15 that is under one seat, so the row is respaced. At
				// 11.0 ft the 2.15 shortfall fits a seat and the row expands; at 8.8 ft the 0.05
				// excess passes the tolerance and it shrinks.
				if (excessDistance > tolerance)
				{
					adjustRows.Add(rowData);
					// Keyed by the row's UniqueId, so a second row with the same id overwrites the
					// first entry instead of throwing; positive values mark shrink rows.
					rowExcessDistances[rowData.RowReference.UniqueId] = excessDistance;
					LogCommands.LogVerbose(LogPath, $"Phase 2: Row '{rowDesc}' -> SHRINK (exceeds by {excessDistance * 12.0:F2}\")");
				}
				else
				{
					double smallestSeatWidth = rowData.Seats.Min(s => s.TotalWidth);

					// The row expands only when the unused length can hold at least the narrowest
					// seat present; any smaller gap is left as spacing.
					if (shortfallDistance >= smallestSeatWidth)
					{
						adjustRows.Add(rowData);
						// Stored as the excess rather than the shortfall; Phase 3 counts values at
						// or below zero as expand rows.
						rowExcessDistances[rowData.RowReference.UniqueId] = excessDistance;
						LogCommands.LogVerbose(LogPath, $"Phase 2: Row '{rowDesc}' -> EXPAND ({shortfallDistance * 12.0:F2}\" unused, " +
							$"min seat={smallestSeatWidth * 12.0:F2}\")");
					}
					else
					{
						respaceRows.Add(rowData);
						LogCommands.LogVerbose(LogPath, $"Phase 2: Row '{rowDesc}' -> RESPACE (fits)");
					}
				}
			}

			LogCommands.LogVerbose(LogPath, $"Phase 2: {respaceRows.Count} row(s) fit (respace), {adjustRows.Count} row(s) need adjustment");

			// Phase 3: Calculate adjustments for mismatched rows
			List<(ReplacementRowData rowData, SeatReplacementResult result)> adjustmentResults =
				new List<(ReplacementRowData, SeatReplacementResult)>();

			// The dialog and calculator run only when some row needs adjusting; otherwise
			// placement proceeds with no prompt.
			if (adjustRows.Count > 0)
			{
				// Calculate max/min distances for dialog display
				int excessCount = rowExcessDistances.Values.Count(e => e > 0);
				int shortfallCount = rowExcessDistances.Values.Count(e => e <= 0);
				// DefaultIfEmpty(0) keeps Max and Min from throwing when every adjusted row is of
				// one kind.
				double maxExcessInches = rowExcessDistances.Values.Where(e => e > 0).DefaultIfEmpty(0).Max() * 12.0;
				// Multiplying the most negative excess by -12 gives the largest shortfall as
				// positive inches, e.g. excesses of -0.5 and -0.2 ft yield 6.0.
				double minExcessInches = rowExcessDistances.Values.Where(e => e <= 0).DefaultIfEmpty(0).Min() * -12.0;

				LogCommands.LogVerbose(LogPath, $"Phase 3: Showing Update Row dialog - {excessCount} shrink, {shortfallCount} expand");

				var dialogViewModel = new UpdateRowViewModel(
					excessCount,
					maxExcessInches,
					shortfallCount,
					minExcessInches);

				var dialog = new UpdateRowView(dialogViewModel);
				bool? dialogResult = dialog.ShowDialog();

				// Both false and null count as cancel, and the return comes before any placement,
				// so rows that already fit are left untouched too.
				if (dialogResult != true)
				{
					LogCommands.LogVerbose(LogPath, "Phase 3: User cancelled dialog");
					return null;
				}

				LogCommands.LogVerbose(LogPath, $"Phase 3: AdjustWidths={dialogViewModel.AdjustWidthsToFit}, " +
					$"AllowSeatCountChange={dialogViewModel.AllowSeatCountChange}, " +
					$"PreserveRowParity={dialogViewModel.PreserveRowParity}");

				UpdateRowCalculator calculator = new UpdateRowCalculator(
					_doc,
					dialogViewModel.AdjustWidthsToFit,
					dialogViewModel.AllowSeatCountChange,
					dialogViewModel.PreserveRowParity);

				foreach (ReplacementRowData rowData in adjustRows)
				{
					string rowDesc = rowData.RowReference.RowIdentifier?.Description ?? "Unknown";
					LogCommands.LogVerbose(LogPath, $"Phase 3: Calculating row '{rowDesc}' " +
						$"({rowData.Seats.Count} seats, " +
						$"excess={rowExcessDistances[rowData.RowReference.UniqueId] * 12.0:F2}\")");

					// Results are only collected here; nothing is placed until Phase 4, after all
					// rows are calculated.
					SeatReplacementResult result = calculator.Calculate(rowData);
					adjustmentResults.Add((rowData, result));

					LogCommands.LogVerbose(LogPath, $"Phase 3: Row result - Success={result.Success}, " +
						(result.Success ? $"Removed={result.AdditionalSeatsConsumed}, " +
							$"FinalSeats={result.TotalSeatsInRow}" : $"Error={result.ErrorMessage}"));
				}
			}

			// Phase 4: Place respace rows and adjusted rows
			SeatReplacementPlacer placer = new SeatReplacementPlacer(_doc);
			RowCalcParameters calcParams = RowCalcParameters.FromUserDefaultsForElevation();
			// Respace results are added first and adjusted ones after, which is also the order the
			// summary lists them in.
			List<SeatReplacementResult> allResults = new List<SeatReplacementResult>();

			// 4a: Respace rows (fit exactly - delete and re-place same seats)
			foreach (ReplacementRowData rowData in respaceRows)
			{
				string rowDesc = rowData.RowReference.RowIdentifier?.Description ?? "Unknown";

				// Build seat info list from existing seats for re-placement
				IList<ReplacementSeatInfo> seatList = BuildSeatListFromExisting(rowData.Seats);

				// Zero replaced and zero consumed is what the summary reads as a respaced row.
				SeatReplacementResult result = SeatReplacementResult.Succeeded(
					rowData.RowReference,
					rowDesc,
					0,                  // SeatsReplaced - 0 for respace
					0,                  // AdditionalSeatsConsumed - 0 for respace
					seatList.Count,     // TotalSeatsInRow
					seatList);

				LogCommands.LogVerbose(LogPath, $"Phase 4: Respacing row '{rowDesc}' - " +
					$"deleting {rowData.Seats.Count} existing, placing {seatList.Count} new");

				// The row's existing seats are passed along with the new list; a false return
				// becomes a Failed result with a generic message, and the detail goes to the log.
				if (placer.PlaceReplacementRow(result, rowData.Seats, calcParams))
				{
					LogCommands.LogVerbose(LogPath, $"Phase 4: Row '{rowDesc}' respaced successfully");
					allResults.Add(result);
				}
				else
				{
					LogCommands.LogVerbose(LogPath, $"Phase 4: Row '{rowDesc}' FAILED respace placement");
					allResults.Add(SeatReplacementResult.Failed(
						rowData.RowReference,
						rowDesc,
						"Failed to respace row. See log for details."));
				}
			}

			// 4b: Adjusted rows (shrink/expand)
			foreach (var (rowData, result) in adjustmentResults)
			{
				// Calculation failures go straight into the results without calling the placer.
				if (!result.Success)
				{
					allResults.Add(result);
					continue;
				}

				string rowDesc = result.RowDescription;
				LogCommands.LogVerbose(LogPath, $"Phase 4: Placing adjusted row '{rowDesc}' - " +
					$"deleting {rowData.Seats.Count} existing, placing {result.TotalSeatsInRow} new");

				if (placer.PlaceReplacementRow(result, rowData.Seats, calcParams))
				{
					LogCommands.LogVerbose(LogPath, $"Phase 4: Row '{rowDesc}' placed successfully");
					allResults.Add(result);
				}
				else
				{
					LogCommands.LogVerbose(LogPath, $"Phase 4: Row '{rowDesc}' FAILED adjustment placement");
					allResults.Add(SeatReplacementResult.Failed(
						result.RowReference,
						rowDesc,
						"Failed to place adjusted seats. See log for details."));
				}
			}

			int totalSuccess = allResults.Count(r => r.Success);
			int totalFailed = allResults.Count(r => !r.Success);

			LogCommands.LogVerbose(LogPath, $"=== Update Row: Complete - {totalSuccess} succeeded, {totalFailed} failed ===");

			// Show summary
			ShowResultsSummary(allResults);

			return allResults.Any(r => r.Success);
		}

		/// <summary>
		/// Build a list of ReplacementSeatInfo from existing seat data.
		/// Used for respace-only rows where we re-place the same seats.
		/// </summary>
		private IList<ReplacementSeatInfo> BuildSeatListFromExisting(IList<ExistingSeatData> seats)
		{
			// Copies each seat in order, keeping width, added width, group count and user lock;
			// IsReplacement false marks every entry as an original seat.
			List<ReplacementSeatInfo> result = new List<ReplacementSeatInfo>();

			foreach (ExistingSeatData seat in seats)
			{
				result.Add(new ReplacementSeatInfo
				{
					FamilyName = seat.FamilyName,
					TypeName = seat.TypeName,
					AddedWidth = seat.AddedWidth,
					Width = seat.Width,
					IsReplacement = false,
					SeatGroupCount = seat.SeatGroupCount,
					IsUserLocked = seat.IsUserLocked
				});
			}

			return result;
		}

		/// <summary>
		/// Returns the standard add length for a seat based on its standard type parameters.
		/// Used to account for the invisible standard add space in row calculations.
		/// </summary>
		private double GetStandardAddLength(ExistingSeatData seat)
		{
			// Missing type parameters read as 0, so a symbol without them yields no allowance; any
			// non-zero flag value counts as true.
			FamilySymbol symbol = seat.FamilyInstance.Symbol;
			bool hasEndStandard = System.Convert.ToBoolean(
				ELDALIA.PBRevitUtils.Families.FamilyCommands.GetTypeParameter(symbol, RevitSystemSettings.HasEndStandardGuid)?.AsInteger() ?? 0);
			bool isSharedStandard = System.Convert.ToBoolean(
				ELDALIA.PBRevitUtils.Families.FamilyCommands.GetTypeParameter(symbol, RevitSystemSettings.IsSharedStandardGuid)?.AsInteger() ?? 0);
			double standardWidth = ELDALIA.PBRevitUtils.Families.FamilyCommands.GetTypeParameter(symbol, RevitSystemSettings.StandardWidthGuid)?.AsDouble() ?? 0.0;
			double endStandardWidth = ELDALIA.PBRevitUtils.Families.FamilyCommands.GetTypeParameter(symbol, RevitSystemSettings.EndStandardWidthGuid)?.AsDouble() ?? 0.0;

			// An end standard takes priority over a shared one. Example: a standard of 0.1 ft and
			// an end standard of 0.15 ft give 0.1 + 0.05 × 2 = 0.2 ft; a shared standard alone
			// adds 0.1 ft, and neither adds nothing.
			if (hasEndStandard)
				return standardWidth + (endStandardWidth - standardWidth) * 2;
			if (isSharedStandard)
				return standardWidth;
			return 0.0;
		}

		/// <summary>
		/// Shows a summary dialog with the results of processed rows.
		/// </summary>
		private void ShowResultsSummary(IList<SeatReplacementResult> results)
		{
			var sb = new System.Text.StringBuilder();
			int successCount = results.Count(r => r.Success);
			// Skipped rows are counted apart from failures, so skips alone keep the Complete title
			// and plain icon.
			int failedCount = results.Count(r => !r.Success && !r.Skipped);
			int skippedCount = results.Count(r => r.Skipped);

			sb.AppendLine($"{successCount} of {results.Count} row(s) processed successfully.");
			if (skippedCount > 0)
				sb.AppendLine($"{skippedCount} row(s) skipped.");
			sb.AppendLine();

			foreach (SeatReplacementResult result in results)
			{
				if (result.Success)
				{
					// An adjusted row whose calculation neither added nor removed seats is also
					// reported as respaced.
					if (result.AdditionalSeatsConsumed == 0 && result.SeatsReplaced == 0)
					{
						sb.AppendLine($"Row {result.RowDescription}: " +
							$"Respaced {result.TotalSeatsInRow} seat(s).");
					}
					else
					{
						List<string> parts = new List<string>();
						if (result.SeatsReplaced > 0)
							parts.Add($"{result.SeatsReplaced} seat(s) added");
						if (result.AdditionalSeatsConsumed > 0)
							parts.Add($"{result.AdditionalSeatsConsumed} seat(s) removed");

						sb.AppendLine($"Row {result.RowDescription}: " +
							$"{string.Join(", ", parts)}. " +
							$"{result.TotalSeatsInRow} total seats.");
					}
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

			ELDALIA.MVVMToolkit.Dialogs.DialogImage image = failedCount > 0
				? ELDALIA.MVVMToolkit.Dialogs.DialogImage.Warning
				: ELDALIA.MVVMToolkit.Dialogs.DialogImage.None;
			string title = failedCount > 0 ? "Update Row - Partial" : "Update Row - Complete";

			ELDALIA.MVVMToolkit.Dialogs.DialogOk.Show(sb.ToString(), title, image);
		}
	}
}
