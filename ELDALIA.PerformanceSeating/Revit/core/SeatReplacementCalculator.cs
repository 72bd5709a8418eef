/*
 * Works out, for one row of existing seats, how the selected seats are swapped for a chosen
 * replacement seat type and what the row looks like afterwards. Calculate splits the selection
 * into runs of adjacent seats and has ProcessReplacementPoint handle each run in index order. It
 * then builds the final seat list, may fill leftover length with extra replacement seats, and
 * checks that the odd/even logical seat count held. The runs share state through the IsConsumed,
 * IsLocked, IsSelected, TypeName and Width values written onto the row's ExistingSeatData objects,
 * so a later run sees what earlier runs consumed, locked or resized. Widths are Revit internal
 * feet and are logged in inches by multiplying by 12, and selected type widths per family are read
 * from the document once and cached for the calculator's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ELDALIA.PBRevitUtils.Families;
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Calculates seat replacement results.
    /// </summary>
    public class SeatReplacementCalculator
    {
        /// <summary>
        /// Full type name, passed as the first argument of every LogVerbose call in this class.
        /// </summary>
        private static readonly string LogPath = typeof(SeatReplacementCalculator).FullName;

        /// <summary>
        /// Document that GetFamilyTypeWidths searches for seat families when it needs the selected
        /// types a seat may be resized to.
        /// </summary>
        private readonly Document _doc;
        /// <summary>
        /// Type that every selected seat becomes; its FamilyName, TypeName and SeatGroupCount are
        /// copied into each replacement entry, and its SeatGroupCount also decides how many
        /// neighbours a ganged replacement takes.
        /// </summary>
        private readonly SeatFamilyType _replacementType;
        /// <summary>
        /// When true, unlocked neighbours may be switched to narrower or wider selected types of
        /// their family and empty length may be filled with extra seats; when false no seat is
        /// resized and the row must fit at current widths, possibly after neighbours are consumed.
        /// </summary>
        private readonly bool _adjustWidths;
        /// <summary>
        /// Tolerance in feet by which the replacements at one point may exceed the width they take
        /// over before any extra neighbour is consumed for width.
        /// </summary>
        private readonly double _maxMovement;
        /// <summary>
        /// Width of one replacement seat without its gap; 0 when the replacement type has no seat
        /// width parameter.
        /// </summary>
        private readonly double _replacementWidth;
        /// <summary>
        /// Gap added to every replacement seat, so one replacement occupies _replacementWidth plus
        /// this value.
        /// </summary>
        private readonly double _replacementAddedWidth;
        /// <summary>
        /// When true, the row's logical seat count (SeatGroupCount-aware) must keep its odd/even
        /// parity: extra neighbours are consumed or fill seats dropped to achieve it, and Calculate
        /// fails if it still changes.
        /// </summary>
        private readonly bool _preserveRowParity;
        /// <summary>
        /// When false, no fill seats are added and no neighbour is removed for width; a replacement
        /// that needs more room than the tolerance allows then fails, unless the AdjustWidths
        /// pre-check shows resizing can absorb it.
        /// </summary>
        private readonly bool _allowSeatCountChange;

        // Cache: family name -> sorted list of (typeName, width) for selected types
        private readonly Dictionary<string, IList<TypeWidthInfo>> _familyTypeCache = new();

        /// <summary>
        /// Captures the replacement type and options; calling Calculate on several rows with one
        /// instance shares the family type cache between them, while per-row state lives in each
        /// row's seat objects.
        /// </summary>
        public SeatReplacementCalculator(
            Document doc,
            SeatFamilyType replacementType,
            bool adjustWidths,
            double addedWidth,
            bool preserveRowParity = true,
            bool allowSeatCountChange = true)
        {
            _doc = doc;
            _replacementType = replacementType;
            _adjustWidths = adjustWidths;
            _preserveRowParity = preserveRowParity;
            _allowSeatCountChange = allowSeatCountChange;
            // MaxSeatMovement is read only here, so later changes to the setting do not reach an
            // existing calculator.
            _maxMovement = UserSettings.Instance.MaxSeatMovement;

            // Get replacement width from the type
            var widthParam = replacementType.Family.GetTypeParameter(RevitSystemSettings.SeatWidthGuid);
            // Read through replacementType.Family; a missing parameter gives 0, which makes each
            // replacement occupy only its gap.
            _replacementWidth = widthParam?.AsDouble() ?? 0;
            // addedWidth is the gap used for replacement seats only; existing seats keep their own
            // AddedWidth.
            _replacementAddedWidth = addedWidth;

            // Lengths are held in feet; multiplying by 12 logs them in inches, so 1.75 ft appears
            // as 21.00.
            LogCommands.LogVerbose(LogPath,
                $"Calculator init: ReplacementWidth={_replacementWidth * 12:F2}\", " +
                $"ReplacementGap={_replacementAddedWidth * 12:F2}\", " +
                $"ReplacementTotal={(_replacementWidth + _replacementAddedWidth) * 12:F2}\", " +
                $"AdjustWidths={_adjustWidths}, PreserveRowParity={_preserveRowParity}, " +
                $"AllowSeatCountChange={_allowSeatCountChange}, " +
                $"MaxMovement={_maxMovement * 12:F2}\"");
        }

        /// <summary>
        /// Calculate replacement for a row.
        /// </summary>
        public SeatReplacementResult Calculate(ReplacementRowData rowData)
        {
            // Falls back to Unknown when the row has no identifier; the text only labels log lines
            // and result messages.
            var rowDesc = rowData.RowReference.RowIdentifier?.Description ?? "Unknown";
            // These seat objects are changed in place by every replacement point and by width
            // adjustment, so the caller's row data carries those changes after this call, on
            // failure as well.
            var seats = rowData.Seats;

            // Standard add length is added ONCE at the start of the row, regardless of seat count
            // All seats in a row share the same seat family, so they all have the same StandardWidth parameter
            var standardAddLength = GetStandardAddLength(seats.First());
            // Parity of the raw seat count, used only in the log line below; the binding parity
            // check later counts logical seats through EffectiveSeatCount.
            var originalParity = seats.Count % 2 == 0 ? "Even" : "Odd";

            LogCommands.LogVerbose(LogPath,
                $"Calculate: Row '{rowDesc}' - StandardAddLength={standardAddLength * 12:F2}\", " +
                $"OriginalSeatCount={seats.Count} ({originalParity}), PreserveRowParity={_preserveRowParity}");

            // Get replacement points (groups of adjacent selected seats)
            var replacementPoints = GetReplacementPoints(rowData.SelectedIndices);
            LogCommands.LogVerbose(LogPath, $"Calculate: {replacementPoints.Count} replacement point(s) found");

            var totalReplaced = 0;
            var totalConsumed = 0;
            var pointIndex = 0;

            // Points come in ascending index order; each one sees the consumed, locked and resized
            // seats left by the points before it, so earlier points decide which neighbours are
            // still available.
            foreach (var point in replacementPoints)
            {
                pointIndex++;
                LogCommands.LogVerbose(LogPath,
                    $"Calculate: Processing replacement point {pointIndex}/{replacementPoints.Count} " +
                    $"(indices: {string.Join(",", point)})");

                // Gives counts for this point or an error, and as a side effect sets IsConsumed,
                // IsLocked and IsSelected on seats and may retype neighbours.
                var result = ProcessReplacementPoint(seats, point, rowData.RowLength, standardAddLength, rowDesc);
                if (result == null)
                {
                    // No result for this point: report the row as skipped
                    return SeatReplacementResult.SkippedResult(
                        rowData.RowReference, rowDesc,
                        "Replacement point skipped by user");
                }

                // The first failing point ends the whole row; flags and widths written by earlier
                // points remain on the seat objects.
                if (!result.Value.Success)
                {
                    return SeatReplacementResult.Failed(rowData.RowReference, rowDesc, result.Value.Error);
                }

                // Replaced counts selected seats and Consumed counts removed neighbours; both are
                // summed over all points for the result.
                totalReplaced += result.Value.Replaced;
                totalConsumed += result.Value.Consumed;
            }

            // Build final seat list (standard add length counted once at the start of the row)
            var finalList = BuildFinalSeatList(seats, rowData.RowLength, standardAddLength);
            // Null means the surviving seats plus standard length exceed the row by more than the
            // rounding epsilon; this also catches AdjustWidths rows where downsizing could not
            // save enough.
            if (finalList == null)
            {
                // Fixed width mode: seats didn't fit without width adjustment
                LogCommands.LogVerbose(LogPath, $"Calculate: Row '{rowDesc}' - FAILED: Final seat list exceeds row length");
                return SeatReplacementResult.Failed(rowData.RowReference, rowDesc,
                    "Final seat list exceeds row length. Cannot fit all seats.");
            }

            LogCommands.LogVerbose(LogPath, $"Calculate: Row '{rowDesc}' - Final seat list ({finalList.Count} seats):");
            // Running sum for logging only, seeded with the standard length so the printed
            // remaining value equals row length minus everything placed.
            var finalTotalCheck = standardAddLength;
            for (var fi = 0; fi < finalList.Count; fi++)
            {
                var item = finalList[fi];
                finalTotalCheck += item.TotalWidth;
                LogCommands.LogVerbose(LogPath,
                    $"  Final[{fi}]: {item.FamilyName} : {item.TypeName}, " +
                    $"Width={item.Width * 12:F2}\", Gap={item.AddedWidth * 12:F2}\", " +
                    $"Total={item.TotalWidth * 12:F2}\"{(item.IsReplacement ? " [REPLACEMENT]" : "")}");
            }

            LogCommands.LogVerbose(LogPath,
                $"  StandardAdd={standardAddLength * 12:F2}\" + Seats={finalTotalCheck * 12:F2}\" " +
                $"vs RowLength={rowData.RowLength * 12:F2}\" " +
                $"(Remaining={(rowData.RowLength - finalTotalCheck) * 12:F2}\")");

            // Fill empty space with additional replacement seats (AdjustWidths only).
            // Skipped when the seat count may not change.
            if (_allowSeatCountChange && _adjustWidths)
            {
                // Counts every original seat, consumed ones included, so TryAddFillSeats can keep
                // the parity the row had before replacement.
                var originalLogicalCount = seats.Sum(s => EffectiveSeatCount(s.SeatGroupCount));
                // Returns the same list when nothing fits or parity forbids adding, otherwise a
                // new list with fill seats inserted.
                finalList = TryAddFillSeats(finalList, rowData.RowLength, standardAddLength, originalLogicalCount, rowDesc);
            }

            // Verify row parity is preserved (compare logical seat counts, SeatGroupCount-aware)
            if (_preserveRowParity)
            {
                // Original is summed over all seats' unchanged SeatGroupCount values, final over
                // the kept entries: 10 single seats where 3 become doubles that consume 3
                // neighbours leave 4 singles and 3 doubles, 10 logical seats, so parity holds.
                var originalLogical = seats.Sum(s => EffectiveSeatCount(s.SeatGroupCount));
                var finalLogical = finalList.Sum(s => EffectiveSeatCount(s.SeatGroupCount));
                var originalParityStr = originalLogical % 2 == 0 ? "Even" : "Odd";
                var finalParityStr = finalLogical % 2 == 0 ? "Even" : "Odd";
                LogCommands.LogVerbose(LogPath,
                    $"Calculate: Row '{rowDesc}' - Parity check: Original={originalLogical} ({originalParityStr}), " +
                    $"Final={finalLogical} ({finalParityStr})");
                // Both counts are non-negative, so comparing remainders is enough; an odd
                // difference fails the row even though the seat objects were already updated.
                if (originalLogical % 2 != finalLogical % 2)
                {
                    LogCommands.LogVerbose(LogPath,
                        $"Calculate: Row '{rowDesc}' - FAILED: Row parity changed from {originalParityStr} to {finalParityStr}");
                    return SeatReplacementResult.Failed(rowData.RowReference, rowDesc,
                        $"Replacement would change row from {originalParityStr} ({originalLogical}) to {finalParityStr} ({finalLogical}) seat count. " +
                        "Uncheck 'Preserve row even/odd seat count' to allow this.");
                }
            }

            // finalList.Count counts entries, so a ganged seat adds one here although it holds
            // several logical seats.
            return SeatReplacementResult.Succeeded(rowData.RowReference, rowDesc, totalReplaced, totalConsumed, finalList.Count, finalList);
        }

        /// <summary>
        /// Groups selected indices into contiguous replacement points.
        /// </summary>
        private IList<List<int>> GetReplacementPoints(IList<int> selectedIndices)
        {
            // Sorting lets adjacency be checked pairwise; the caller's list itself is not
            // reordered.
            var sorted = selectedIndices.OrderBy(i => i).ToList();
            var points = new List<List<int>>();

            // Group selected indices into runs of adjacent seats
            var current = new List<int> { sorted[0] };
            // Needs at least one index, since sorted[0] throws on an empty selection. An index one
            // above the previous extends the run, anything else starts a new one: 7,2,3,5 gives
            // [2,3], [5], [7]; a repeated index is not one above, so 3,3,4 gives [3] and [3,4].
            for (var i = 1; i < sorted.Count; i++)
            {
                if (sorted[i] == sorted[i - 1] + 1)
                {
                    current.Add(sorted[i]);
                }
                else
                {
                    points.Add(current);
                    current = new List<int> { sorted[i] };
                }
            }
            // The last open run is added only after the loop, so a single index still yields one
            // point.
            points.Add(current);

            return points;
        }

        // Internal struct for replacement point processing result (not exposed)
        private struct ReplacementPointResult
        {
            /// <summary>
            /// A default value has Success false, so every successful path sets it explicitly;
            /// Error is read only when Success is false.
            /// </summary>
            public bool Success;
            public string Error;
            /// <summary>
            /// Number of selected seats replaced at this point.
            /// </summary>
            public int Replaced;
            /// <summary>
            /// Number of neighbouring seats removed, not counting the selected seats themselves.
            /// </summary>
            public int Consumed;
        }

        /// <summary>
        /// Processes a single replacement point using iterative consumption algorithm.
        /// </summary>
        /// <returns>
        /// ReplacementPointResult with success/failure.
        /// </returns>
        private ReplacementPointResult? ProcessReplacementPoint(
            IList<ExistingSeatData> seats,
            List<int> selectedIndices,
            double rowLength,
            double standardAddLength,
            string rowDesc)
        {
            // Calculate selected seats' total width (gaps included)
            var selectedWidth = 0.0;
            // Width the replacements may take over; it grows as neighbours are consumed for
            // ganging and is compared with the replacement width plus tolerance.
            foreach (var idx in selectedIndices)
            {
                selectedWidth += seats[idx].TotalWidth;
            }

            // Width of one replacement seat (gap included) and of all replacement seats at this point
            var replacementSeatWidth = _replacementWidth + _replacementAddedWidth;
            // For example three replacements of 20 inches with a 1 inch gap need 63 inches.
            var replacementTotalWidth = replacementSeatWidth * selectedIndices.Count;

            LogCommands.LogVerbose(LogPath,
                $"ProcessReplacementPoint: SelectedCount={selectedIndices.Count}, " +
                $"SelectedWidth={selectedWidth * 12:F2}\", " +
                $"ReplacementTotalWidth={replacementTotalWidth * 12:F2}\", " +
                $"Diff={(replacementTotalWidth - selectedWidth) * 12:F2}\"");

            // Starts with the selected seats so Min and Max span the point and the marking loop at
            // the end can treat selected and consumed seats alike; the selected ones are unmarked
            // again right after.
            var consumedIndices = new List<int>(selectedIndices);
            // Incremented only for neighbours, never for the selected seats.
            var consumed = 0;

            // --- PRE-PASS: Natural consumption for ganged seats ---
            // If replacement SeatGroupCount > selected seat count, the 1:1 replacement
            // will naturally consume adjacent neighbors. Calculate how many neighbors are needed.
            var replacementLogicalCount = EffectiveSeatCount(_replacementType.SeatGroupCount);
            // Each selected seat whose SeatGroupCount is below the replacement's needs the
            // difference in extra seats: 3 singles replaced by doubles need 3 neighbours, while a
            // double replaced by a single needs none, as negative differences are ignored.
            var totalNaturalConsumption = 0;
            foreach (var idx in selectedIndices)
            {
                var selectedLogicalCount = EffectiveSeatCount(seats[idx].SeatGroupCount);
                var neighborsNeeded = replacementLogicalCount - selectedLogicalCount;
                if (neighborsNeeded > 0)
                {
                    totalNaturalConsumption += neighborsNeeded;
                }
            }

            if (totalNaturalConsumption > 0)
            {
                // Bounds sit just outside the selected run and move outward as neighbours are
                // taken.
                var gangedMin = selectedIndices.Min() - 1;
                var gangedMax = selectedIndices.Max() + 1;
                var gangedConsumed = 0;

                LogCommands.LogVerbose(LogPath,
                    $"ProcessReplacementPoint: Ganged seat (SeatGroupCount={_replacementType.SeatGroupCount}) - " +
                    $"naturally consuming {totalNaturalConsumption} neighbor(s)");

                // The right side is tried first on every pass; a locked, user-locked, consumed or
                // selected seat is not skipped, so that side stops growing and the left takes
                // over. Needing 3 with free seats at +1 and +2 and a locked seat at +3 takes +1,
                // +2, then -1.
                while (gangedConsumed < totalNaturalConsumption && (gangedMin >= 0 || gangedMax < seats.Count))
                {
                    // Try right neighbor
                    if (gangedMax < seats.Count && !seats[gangedMax].IsLocked && !seats[gangedMax].IsUserLocked
                        && !seats[gangedMax].IsConsumed && !seats[gangedMax].IsSelected)
                    {
                        // The neighbour's width joins the room available to the replacements.
                        selectedWidth += seats[gangedMax].TotalWidth;
                        consumedIndices.Add(gangedMax);
                        consumed++;
                        gangedMax++;
                        gangedConsumed++;
                    }
                    // Try left neighbor
                    else if (gangedMin >= 0 && !seats[gangedMin].IsLocked && !seats[gangedMin].IsUserLocked
                        && !seats[gangedMin].IsConsumed && !seats[gangedMin].IsSelected)
                    {
                        selectedWidth += seats[gangedMin].TotalWidth;
                        consumedIndices.Add(gangedMin);
                        consumed++;
                        gangedMin--;
                        gangedConsumed++;
                    }
                    else
                    {
                        // Both sides blocked or outside the row; the shortfall is reported below.
                        break;
                    }
                }

                // Natural consumption is all or nothing for the point; no flags have been written
                // yet, so this point leaves the seats as they were.
                if (gangedConsumed < totalNaturalConsumption)
                {
                    return new ReplacementPointResult
                    {
                        Success = false,
                        Error = $"Row {rowDesc}: Not enough adjacent seats for ganged replacement. " +
                            $"Need {totalNaturalConsumption} neighbor(s), found {gangedConsumed}."
                    };
                }

                LogCommands.LogVerbose(LogPath,
                    $"ProcessReplacementPoint: After natural consumption - " +
                    $"CombinedWidth={selectedWidth * 12:F2}\", " +
                    $"Diff={(replacementTotalWidth - selectedWidth) * 12:F2}\"");

                // Parity check after natural consumption
                if (_preserveRowParity && _allowSeatCountChange)
                {
                    // Runs only when parity is preserved and the seat count may change, since
                    // fixing parity means consuming one more seat.
                    var selectedLogical = selectedIndices.Sum(idx => EffectiveSeatCount(seats[idx].SeatGroupCount));
                    var replacementLogical = selectedIndices.Count * replacementLogicalCount;
                    var consumedLogical = consumedIndices
                        .Where(idx => !selectedIndices.Contains(idx))
                        .Sum(idx => EffectiveSeatCount(seats[idx].SeatGroupCount));
                    // Net change in logical seats for this point: replacing one single with a
                    // double that took a double neighbour gives 2 - 1 - 2 = -1.
                    var logicalDelta = replacementLogical - selectedLogical - consumedLogical;

                    LogCommands.LogVerbose(LogPath,
                        $"ProcessReplacementPoint: Natural consumption parity check - " +
                        $"SelectedLogical={selectedLogical}, ReplacementLogical={replacementLogical}, " +
                        $"ConsumedLogical={consumedLogical}, LogicalDelta={logicalDelta}");

                    // The C# remainder keeps the sign, so -1 % 2 is -1 and negative odd deltas are
                    // caught too.
                    if (logicalDelta % 2 != 0)
                    {
                        // One extra neighbour is taken at most, the right side preferred as in the
                        // loop above.
                        var parityConsumed = false;

                        if (gangedMax < seats.Count && !seats[gangedMax].IsLocked
                            && !seats[gangedMax].IsUserLocked && !seats[gangedMax].IsConsumed && !seats[gangedMax].IsSelected)
                        {
                            LogCommands.LogVerbose(LogPath,
                                $"ProcessReplacementPoint: Consuming extra Seat[{gangedMax}] for parity " +
                                $"({seats[gangedMax].TypeName}, {seats[gangedMax].TotalWidth * 12:F2}\")");
                            // The extra seat's width also counts toward the room available to the
                            // replacements.
                            selectedWidth += seats[gangedMax].TotalWidth;
                            consumedIndices.Add(gangedMax);
                            consumed++;
                            parityConsumed = true;
                        }
                        else if (gangedMin >= 0 && !seats[gangedMin].IsLocked
                            && !seats[gangedMin].IsUserLocked && !seats[gangedMin].IsConsumed && !seats[gangedMin].IsSelected)
                        {
                            LogCommands.LogVerbose(LogPath,
                                $"ProcessReplacementPoint: Consuming extra Seat[{gangedMin}] for parity " +
                                $"({seats[gangedMin].TypeName}, {seats[gangedMin].TotalWidth * 12:F2}\")");
                            selectedWidth += seats[gangedMin].TotalWidth;
                            consumedIndices.Add(gangedMin);
                            consumed++;
                            parityConsumed = true;
                        }

                        // An unfixable parity here is only logged; Calculate's final parity check
                        // still rejects the row if the logical count ends up with a different
                        // parity.
                        if (!parityConsumed)
                        {
                            LogCommands.LogVerbose(LogPath,
                                "ProcessReplacementPoint: WARNING - Could not adjust parity after natural consumption");
                        }
                    }
                }
            }

            // Check if consumption is needed (seats don't fit)
            if (replacementTotalWidth > selectedWidth + _maxMovement)
            {
                // If AdjustWidths is on, check whether row fits at min allowed widths
                // before resorting to neighbor consumption
                var skipConsumption = false;

                // This block runs only when the replacements exceed the width they take over plus
                // _maxMovement; with 60 inches taken over, 63 needed and a 4 inch tolerance it
                // does not run. With AdjustWidths on, it first projects the row with every
                // adjustable seat at its narrowest selected type; if that fits, neighbours are
                // resized later instead of removed.
                if (_adjustWidths)
                {
                    // Calculate row total at minimum widths
                    // Start with the replacement seats; locked seats count at replacement width
                    var projectedMinTotal = standardAddLength + replacementTotalWidth;
                    // Counts every seat that would remain; the replacements are already in the
                    // starting sum.
                    for (var ii = 0; ii < seats.Count; ii++)
                    {
                        // consumedIndices holds this point's selected seats and any neighbours
                        // taken for ganging.
                        if (consumedIndices.Contains(ii)) continue; // consumed seats removed
                        if (seats[ii].IsConsumed) continue;

                        // Locked seats cannot change size and are projected at replacement width,
                        // the same way AdjustNeighborWidths counts earlier replacements.
                        if (seats[ii].IsLocked)
                        {
                            projectedMinTotal += _replacementWidth + _replacementAddedWidth;
                        }
                        else
                        {
                            // Find smallest compatible type for this seat
                            var sizes = GetFamilyTypeWidths(seats[ii].FamilyName);
                            // The list is sorted by width ascending, so sizes[0] is the smallest
                            // selected type. With no types known, or for a user-locked seat that
                            // resizing keeps, the seat's current width is used.
                            var minWidth = sizes.Count > 0 && !seats[ii].IsUserLocked ? sizes[0].Width : seats[ii].Width;
                            // The seat keeps its own gap in the projection; only the width part is
                            // taken down to the minimum.
                            projectedMinTotal += minWidth + seats[ii].AddedWidth;
                        }
                    }

                    LogCommands.LogVerbose(LogPath,
                        $"ProcessReplacementPoint: AdjustWidths pre-check - " +
                        $"ProjectedMinTotal={projectedMinTotal * 12:F2}\", RowLength={rowLength * 12:F2}\", " +
                        $"Fits={projectedMinTotal <= rowLength}");

                    // Example: 2 inches of standard, 63 of replacements and 180 of other seats at
                    // minimum width fit a 250 inch row, so consumption is skipped, but not a 240
                    // inch row.
                    if (projectedMinTotal <= rowLength)
                    {
                        // Row fits with width adjustment - skip consumption
                        skipConsumption = true;
                        LogCommands.LogVerbose(LogPath,
                            $"ProcessReplacementPoint: Skipping consumption - row fits with width adjustment");
                    }
                }

                if (!skipConsumption)
                {
                    // When the seat count may not change, never consume neighbors.
                    // Fail fast so the user decides.
                    if (!_allowSeatCountChange)
                    {
                        // Returns before any flag is written, so the row data keeps only what
                        // earlier points set.
                        return new ReplacementPointResult
                        {
                            Success = false,
                            Error = $"Row {rowDesc}: Replacement seats are too wide to fit without removing adjacent seats. Enable 'Allow seat count change' to permit this."
                        };
                    }

                    // Shortfall measured against the full replacement width, without the
                    // _maxMovement tolerance, so consumption goes on until the replacements fit
                    // outright.
                    var remainingNeeded = replacementTotalWidth - selectedWidth;
                    // The scan starts just outside everything taken so far, neighbours consumed
                    // for ganging included.
                    var scanMin = consumedIndices.Min() - 1;
                    var scanMax = consumedIndices.Max() + 1;

                    // Each pass can take one seat on the right and then, if still short, one on
                    // the left, spreading removal to both sides; a blocked seat stops its side for
                    // good because its index is not advanced.
                    while (remainingNeeded > 0 && (scanMin >= 0 || scanMax < seats.Count))
                    {
                        var expanded = false;

                        // Try right neighbor
                        if (scanMax < seats.Count && !seats[scanMax].IsLocked && !seats[scanMax].IsUserLocked
                            && !seats[scanMax].IsConsumed && !seats[scanMax].IsSelected)
                        {
                            // remainingNeeded can go negative: a 20 inch neighbour covering a 10
                            // inch shortfall leaves -10, which ends the loop; with AdjustWidths
                            // on, AdjustNeighborWidths later spends that surplus on upsizing.
                            remainingNeeded -= seats[scanMax].TotalWidth;
                            consumedIndices.Add(scanMax);
                            consumed++;
                            scanMax++;
                            expanded = true;
                        }

                        // Try left neighbor
                        if (remainingNeeded > 0 && scanMin >= 0 && !seats[scanMin].IsLocked && !seats[scanMin].IsUserLocked
                            && !seats[scanMin].IsConsumed && !seats[scanMin].IsSelected)
                        {
                            remainingNeeded -= seats[scanMin].TotalWidth;
                            consumedIndices.Add(scanMin);
                            consumed++;
                            scanMin--;
                            expanded = true;
                        }

                        // Neither side could give a seat; stopping here avoids endless passes over
                        // unchanged bounds.
                        if (!expanded)
                        {
                            break;
                        }
                    }

                    // Reported in inches, so a 0.25 ft shortfall prints as 3.0.
                    if (remainingNeeded > 0)
                    {
                        return new ReplacementPointResult
                        {
                            Success = false,
                            Error = $"Row {rowDesc}: Cannot fit replacement seat. " +
                                   $"Need {remainingNeeded * 12:F1}\" more space."
                        };
                    }

                    // Parity check: if row parity is preserved and the logical count change is odd,
                    // consume one more neighbor
                    if (_preserveRowParity)
                    {
                        // Re-checks parity over everything consumed at this point, seats taken for
                        // ganging included; _allowSeatCountChange is already known to be true
                        // here.
                        var selectedLogical = selectedIndices.Sum(idx => EffectiveSeatCount(seats[idx].SeatGroupCount));
                        var replacementLogical = selectedIndices.Count * replacementLogicalCount;
                        var consumedLogical = consumedIndices
                            .Where(idx => !selectedIndices.Contains(idx))
                            .Sum(idx => EffectiveSeatCount(seats[idx].SeatGroupCount));
                        // Same delta as in the ganged pass, now including neighbours taken for
                        // width: one single replaced by a single that needed one single neighbour
                        // gives 1 - 1 - 1 = -1, odd.
                        var logicalDelta = replacementLogical - selectedLogical - consumedLogical;

                        LogCommands.LogVerbose(LogPath,
                            $"ProcessReplacementPoint: Parity adjustment check - " +
                            $"SelectedLogical={selectedLogical}, ReplacementLogical={replacementLogical}, " +
                            $"ConsumedLogical={consumedLogical}, LogicalDelta={logicalDelta}");

                        if (logicalDelta % 2 != 0)
                        {
                            var parityFixed = false;

                            if (scanMax < seats.Count && !seats[scanMax].IsLocked && !seats[scanMax].IsUserLocked
                                && !seats[scanMax].IsConsumed && !seats[scanMax].IsSelected)
                            {
                                LogCommands.LogVerbose(LogPath,
                                    $"ProcessReplacementPoint: Consuming extra Seat[{scanMax}] for parity " +
                                    $"({seats[scanMax].TypeName}, {seats[scanMax].TotalWidth * 12:F2}\")");
                                // This seat is marked consumed but its width is not added to any
                                // sum here; the space it frees is seen by AdjustNeighborWidths or
                                // the later length checks.
                                consumedIndices.Add(scanMax);
                                consumed++;
                                parityFixed = true;
                            }
                            else if (scanMin >= 0 && !seats[scanMin].IsLocked && !seats[scanMin].IsUserLocked
                                && !seats[scanMin].IsConsumed && !seats[scanMin].IsSelected)
                            {
                                LogCommands.LogVerbose(LogPath,
                                    $"ProcessReplacementPoint: Consuming extra Seat[{scanMin}] for parity " +
                                    $"({seats[scanMin].TypeName}, {seats[scanMin].TotalWidth * 12:F2}\")");
                                consumedIndices.Add(scanMin);
                                consumed++;
                                parityFixed = true;
                            }

                            // Here a parity failure ends the point, unlike the warning in the
                            // ganged pass.
                            if (!parityFixed)
                            {
                                return new ReplacementPointResult
                                {
                                    Success = false,
                                    Error = $"Row {rowDesc}: Cannot maintain row parity. No additional neighbor seat available to consume."
                                };
                            }
                        }
                    }

                    // Log-only figure: neighbours consumed beyond the natural count, which also
                    // includes a parity seat taken in the ganged pass.
                    var extraConsumed = consumed - totalNaturalConsumption;
                    LogCommands.LogVerbose(LogPath,
                        $"ProcessReplacementPoint: Consuming {extraConsumed} extra seat(s) " +
                        $"(allowed via AllowSeatCountChange)");
                }
            }

            // Mark consumed seats
            foreach (var idx in consumedIndices)
            {
                // Flags every taken seat, selected ones included; the next loop must run after
                // this one to clear the flag on the selected seats.
                seats[idx].IsConsumed = true;
            }

            // Mark selected seats as replaced (locked)
            var replaced = 0;
            foreach (var idx in selectedIndices)
            {
                // Selected seats stay in the row as replacements: IsLocked plus IsSelected is what
                // BuildFinalSeatList and CalculateTotalWidth read to use replacement values, and
                // IsLocked keeps later points from consuming or resizing these seats.
                seats[idx].IsConsumed = false;
                seats[idx].IsLocked = true;
                seats[idx].IsSelected = true;
                replaced++;
            }

            // AdjustWidths: resize neighbors so the row fills its length
            if (_adjustWidths)
            {
                // Combined width of all replacement seats at this point
                var combinedReplacementWidth = replacementSeatWidth * replaced;

                // consumedIndices lets AdjustNeighborWidths tell this point's replacements from
                // earlier locked seats and centre its ordering on this point.
                AdjustNeighborWidths(seats, consumedIndices, combinedReplacementWidth, rowLength, standardAddLength);
            }
            else
            {
                // Non-adjust project: fixed width mode - just check if everything fits
                var totalWidth = CalculateTotalWidth(seats, replacementSeatWidth, standardAddLength);
                // Fixed mode fails per point; the total includes standard length, every replaced
                // seat at replacement width with gap, and all other surviving seats unchanged.
                if (totalWidth > rowLength)
                {
                    // Overflow is converted to inches for the message.
                    var excess = (totalWidth - rowLength) * 12;
                    return new ReplacementPointResult
                    {
                        Success = false,
                        Error = $"Row {rowDesc}: Cannot fit all seats. " +
                               $"Exceeds row length by {excess:F1}\". " +
                               "Try enabling 'Adjust non-selected seat widths to fit'."
                    };
                }
            }

            // Also reached in adjust mode when resizing could not absorb an overflow;
            // BuildFinalSeatList's length check rejects such a row later.
            return new ReplacementPointResult
            {
                Success = true,
                Replaced = replaced,
                Consumed = consumed
            };
        }

        /// <summary>
        /// Adjusts widths of neighboring seats so the row matches its length.
        /// Downsizes seats when the row overflows, upsizes them when space is left over.
        /// </summary>
        private void AdjustNeighborWidths(
            IList<ExistingSeatData> seats,
            List<int> consumedIndices,
            double replacementWidth,
            double rowLength,
            double standardAddLength)
        {
            // Starts from the standard length plus this point's replacements, which the loop then
            // skips so they are not counted twice.
            var totalWidth = standardAddLength + replacementWidth;
            // Only seats that are not consumed, locked or user-locked end up here, and only these
            // may change type.
            var adjustableIndices = new List<int>();

            LogCommands.LogVerbose(LogPath,
                $"AdjustNeighborWidths: Starting - StandardAdd={standardAddLength * 12:F2}\", " +
                $"ReplacementWidth={replacementWidth * 12:F2}\", RowLength={rowLength * 12:F2}\"");

            // Calculate total and identify adjustable seats
            for (var i = 0; i < seats.Count; i++)
            {
                // Consumed seats, including neighbours taken by earlier points, occupy no length.
                if (seats[i].IsConsumed)
                {
                    LogCommands.LogVerbose(LogPath,
                        $"  Seat[{i}]: CONSUMED - skipping");
                    continue;
                }

                if (seats[i].IsLocked)
                {
                    // Check if this is a current replacement (will count in replacementWidth)
                    // vs a previously locked seat (count directly in totalWidth)
                    var isCurrentReplacement = consumedIndices.Contains(i);
                    // consumedIndices contains this point's selected indices; any other locked
                    // seat came from an earlier point or was locked beforehand.
                    if (isCurrentReplacement)
                    {
                        LogCommands.LogVerbose(LogPath,
                            $"  Seat[{i}]: LOCKED+SELECTED (current replacement) - counted via replacementWidth");
                    }
                    else
                    {
                        // Previously locked seat - count directly
                        totalWidth += _replacementWidth + _replacementAddedWidth;
                        LogCommands.LogVerbose(LogPath,
                            $"  Seat[{i}]: LOCKED (prior replacement) - adding {(_replacementWidth + _replacementAddedWidth) * 12:F2}\"");
                    }
                    continue;
                }

                if (seats[i].IsUserLocked)
                {
                    // User-locked: keep this seat width as it is
                    totalWidth += seats[i].TotalWidth;
                    LogCommands.LogVerbose(LogPath,
                        $"  Seat[{i}]: USER LOCKED - {seats[i].FamilyName} : {seats[i].TypeName}, " +
                        $"Width={seats[i].Width * 12:F2}\", Total={seats[i].TotalWidth * 12:F2}\"");
                    continue;
                }

                // An adjustable seat counts at its current width and gap until it is resized.
                totalWidth += seats[i].TotalWidth;
                adjustableIndices.Add(i);
                LogCommands.LogVerbose(LogPath,
                    $"  Seat[{i}]: ADJUSTABLE - {seats[i].FamilyName} : {seats[i].TypeName}, " +
                    $"Width={seats[i].Width * 12:F2}\", Total={seats[i].TotalWidth * 12:F2}\"");
            }

            // Negative means overflow to remove, positive means space to fill, and exactly zero
            // leaves every seat unchanged.
            var remaining = rowLength - totalWidth;

            LogCommands.LogVerbose(LogPath,
                $"AdjustNeighborWidths: CurrentTotal={totalWidth * 12:F2}\", " +
                $"RowLength={rowLength * 12:F2}\", RemainingSpace={remaining * 12:F2}\", " +
                $"AdjustableSeats={adjustableIndices.Count}");

            // Calculate replacement center for distance sorting
            var repCenter = consumedIndices.Min() + consumedIndices.Count / 2;

            // Sort candidates by distance from replacement group center, farthest first
            var sortedIndices = adjustableIndices
                .OrderByDescending(i => Math.Abs(i - repCenter))
                .ToList();

            // Candidates are ranked by distance from repCenter, the lowest consumed index plus
            // half the count: {4,5,6} gives 5 and {4,5,6,7} gives 6. Downsizing starts with the
            // farthest seats, and equal distances keep ascending index order, so with centre 5
            // seat 2 comes before seat 8.
            if (remaining < 0)
            {
                // DOWNSIZE MODE: Seats overflow row length, shrink neighbors so sum == rowLength
                var excessNeeded = -remaining;
                LogCommands.LogVerbose(LogPath,
                    $"AdjustNeighborWidths: DOWNSIZE mode - need to save {excessNeeded * 12:F2}\"");

                foreach (var i in sortedIndices)
                {
                    // Stops once enough is saved; a single step can save more than needed, leaving
                    // the row slightly short.
                    if (excessNeeded <= 0) break;

                    var seat = seats[i];
                    // Each seat steps down at most one size per call, to the widest selected type
                    // narrower than its current width.
                    var next = FindNextSmallerType(seat.FamilyName, seat.TypeName, seat.Width);
                    if (next != null)
                    {
                        // Only the seat width changes; the gap stays as it was.
                        var widthSavings = seat.Width - next.Value.Width;
                        if (widthSavings > 0)
                        {
                            LogCommands.LogVerbose(LogPath,
                                $"  Downsize Seat[{i}]: {seat.TypeName} ({seat.Width * 12:F2}\") -> " +
                                $"{next.Value.TypeName} ({next.Value.Width * 12:F2}\"), " +
                                $"saving {widthSavings * 12:F2}\", remaining excess={(excessNeeded - widthSavings) * 12:F2}\"");
                            excessNeeded -= widthSavings;
                            // Writes the new type onto the shared seat data, which later points
                            // and BuildFinalSeatList read.
                            AdjustSeatType(seat, next.Value.TypeName, next.Value.Width);
                        }
                    }
                    else
                    {
                        LogCommands.LogVerbose(LogPath,
                            $"  Downsize Seat[{i}]: {seat.FamilyName} : {seat.TypeName} - " +
                            $"no smaller type available");
                    }
                }

                LogCommands.LogVerbose(LogPath,
                    $"AdjustNeighborWidths: After downsize - remaining excess={excessNeeded * 12:F2}\"");
            }
            else if (remaining > 0)
            {
                // UPSIZE MODE: Seats are shorter than row length, expand neighbors to fill gap
                var upsizeCandidates = adjustableIndices
                    .OrderBy(i => Math.Abs(i - repCenter))
                    .ToList();

                // Upsizing goes nearest-first, the reverse of downsizing, so added width lands
                // next to the replacements; equal distances keep ascending index order.
                var excessNeeded = remaining;
                LogCommands.LogVerbose(LogPath,
                    $"AdjustNeighborWidths: UPSIZE mode - {excessNeeded * 12:F2}\" to fill");

                foreach (var i in upsizeCandidates)
                {
                    if (excessNeeded <= 0) break;

                    var seat = seats[i];
                    // The widest the seat may grow to without overfilling: 20 inches with 3 inches
                    // free allows up to 23.
                    var maxTotalWidth = seat.Width + excessNeeded;
                    // Takes the widest selected type within that limit, so one seat can jump
                    // several sizes at once, unlike the one-step downsizing.
                    var next = FindBestLargerType(seat.FamilyName, seat.TypeName, seat.Width, maxTotalWidth);
                    if (next != null)
                    {
                        var widthGain = next.Value.Width - seat.Width;
                        if (widthGain > 0)
                        {
                            LogCommands.LogVerbose(LogPath,
                                $"  Upsize Seat[{i}]: {seat.TypeName} ({seat.Width * 12:F2}\") -> " +
                                $"{next.Value.TypeName} ({next.Value.Width * 12:F2}\"), " +
                                $"gained {widthGain * 12:F2}\", remaining space={(excessNeeded - widthGain) * 12:F2}\"");
                            // The gain never exceeds excessNeeded, so upsizing cannot push the row
                            // past its length.
                            excessNeeded -= widthGain;
                            AdjustSeatType(seat, next.Value.TypeName, next.Value.Width);
                        }
                    }
                    else
                    {
                        LogCommands.LogVerbose(LogPath,
                            $"  Upsize Seat[{i}]: {seat.FamilyName} : {seat.TypeName} " +
                            $"(Width={seat.Width * 12:F2}\", MaxWidth={maxTotalWidth * 12:F2}\") - " +
                            $"no larger type fits");
                    }
                }

                LogCommands.LogVerbose(LogPath,
                    $"AdjustNeighborWidths: After upsize - remaining space={excessNeeded * 12:F2}\"");
            }
            else
            {
                // Reached only when the total equals the row length exactly; any tiny floating
                // difference takes one of the branches above.
                LogCommands.LogVerbose(LogPath,
                    $"AdjustNeighborWidths: Row fits exactly - no adjustments needed");
            }
        }


        /// <summary>
        /// Cached type width info for adjustment operations.
        /// </summary>
        private struct TypeWidthInfo
        {
            /// <summary>
            /// Type name compared with a seat's current TypeName.
            /// </summary>
            public string TypeName;
            /// <summary>
            /// Seat width from the type's seat width parameter, 0 when missing.
            /// </summary>
            public double Width;
        }

        /// <summary>
        /// Get selected types for a family, ordered by width ascending.
        /// </summary>
        private IList<TypeWidthInfo> GetFamilyTypeWidths(string familyName)
        {
            // Results are cached per family name for the calculator's lifetime, empty ones
            // included, so the document is searched at most once per family and later type changes
            // are not seen.
            if (_familyTypeCache.TryGetValue(familyName, out var cached))
            {
                return cached;
            }

            // Find the family by name
            var allFamilies = SeatFamily.GetSeatFamiliesFromDocument(_doc, true);
            // Family names are compared with ordinal, case-sensitive equality; a null family list
            // yields no match.
            var family = allFamilies?.FirstOrDefault(f => f.FamilyName == familyName);
            if (family == null)
            {
                // An unknown family caches an empty list, so the resize helpers find nothing and
                // such seats keep their current width.
                _familyTypeCache[familyName] = new List<TypeWidthInfo>();
                return _familyTypeCache[familyName];
            }

            var types = SeatFamilyType.GetSeatFamilyTypes(family);
            if (types == null)
            {
                _familyTypeCache[familyName] = new List<TypeWidthInfo>();
                return _familyTypeCache[familyName];
            }

            var result = new List<TypeWidthInfo>();
            foreach (var type in types)
            {
                // Only types flagged IsSelected are offered; a seat whose own type is unselected
                // can still move to a selected one.
                if (!type.IsSelected)
                {
                    continue;
                }

                // A missing width parameter gives 0, which sorts that type first as the narrowest
                // candidate.
                var widthParam = type.Family.GetTypeParameter(RevitSystemSettings.SeatWidthGuid);
                var width = widthParam?.AsDouble() ?? 0;
                result.Add(new TypeWidthInfo { TypeName = type.TypeName, Width = width });
            }

            // Sort by width ascending
            result = result.OrderBy(t => t.Width).ToList();
            // OrderBy is stable, so types of equal width keep their enumeration order.
            _familyTypeCache[familyName] = result;

            LogCommands.LogVerbose(LogPath,
                $"GetFamilyTypeWidths: '{familyName}' - {result.Count} selected types " +
                $"(of {types.Count} total): " +
                string.Join(", ", result.Select(t => $"{t.TypeName}={t.Width * 12:F2}\"")));

            return result;
        }

        /// <summary>
        /// Find the next smaller selected type for a seat.
        /// </summary>
        private TypeWidthInfo? FindNextSmallerType(string familyName, string currentTypeName, double currentWidth)
        {
            // Uses the cached, width-sorted selected types; an empty list gives null.
            var types = GetFamilyTypeWidths(familyName);
            TypeWidthInfo? best = null;

            foreach (var type in types)
            {
                if (type.TypeName == currentTypeName)
                {
                    continue; // Skip current type
                }

                // Strictly narrower only, so a chosen type always saves width: current 22 with
                // types 18, 20 and 24 picks 20.
                if (type.Width < currentWidth)
                {
                    // Pick the largest type that's still smaller than current (closest to current)
                    if (best == null || type.Width > best.Value.Width)
                    {
                        best = type;
                    }
                }
            }

            // Null when no selected type is narrower; the caller then leaves the seat as it is.
            return best;
        }

        /// <summary>
        /// Find the best larger selected type for a seat that fits within maxTotalWidth.
        /// </summary>
        private TypeWidthInfo? FindBestLargerType(string familyName, string currentTypeName, double currentWidth, double maxTotalWidth)
        {
            var types = GetFamilyTypeWidths(familyName);
            TypeWidthInfo? best = null;

            foreach (var type in types)
            {
                if (type.TypeName == currentTypeName)
                {
                    continue; // Skip current type
                }

                // Must be wider than the current width and no wider than the limit: current 20
                // with limit 23 and types 21, 22 and 24 picks 22.
                if (type.Width > currentWidth && type.Width <= maxTotalWidth)
                {
                    // Pick the largest type that fits (closest to maxTotalWidth)
                    if (best == null || type.Width > best.Value.Width)
                    {
                        best = type;
                    }
                }
            }

            // Null when no selected type falls in that range.
            return best;
        }

        /// <summary>
        /// Adjusts a seat's type properties in the pending replacement.
        /// </summary>
        private void AdjustSeatType(ExistingSeatData seat, string newTypeName, double newWidth)
        {
            // Sets only TypeName and Width on the seat data; its gap and SeatGroupCount are not
            // changed.
            seat.TypeName = newTypeName;
            seat.Width = newWidth;
        }

        /// <summary>
        /// Builds the final seat list after replacement.
        /// </summary>
        /// <returns>The final seat list, or null if the row doesn't fit (fixed width mode).</returns>
        private IList<ReplacementSeatInfo> BuildFinalSeatList(IList<ExistingSeatData> seats, double rowLength, double standardAddLength)
        {
            // Entries follow the row's seat order, with consumed seats left out.
            var result = new List<ReplacementSeatInfo>();

            // Standard add length is ALWAYS added first (start of row - end standard before first seat)
            var totalCheck = standardAddLength;

            for (var i = 0; i < seats.Count; i++)
            {
                var seat = seats[i];
                // Consumed seats from any point are dropped from the row.
                if (seat.IsConsumed)
                {
                    continue;
                }

                ReplacementSeatInfo item;
                // Both flags set marks a seat replaced by this calculator; a seat that is only
                // locked keeps its own family, type and widths.
                if (seat.IsLocked && seat.IsSelected)
                {
                    // This was selected and replaced — use replacement type
                    item = new ReplacementSeatInfo
                    {
                        FamilyName = _replacementType.FamilyName,
                        TypeName = _replacementType.TypeName,
                        AddedWidth = _replacementAddedWidth,
                        Width = _replacementWidth,
                        IsReplacement = true,
                        SeatGroupCount = _replacementType.SeatGroupCount
                    };
                }
                else
                {
                    // Existing seats carry their possibly resized type and width, and their user
                    // lock, into the result.
                    item = new ReplacementSeatInfo
                    {
                        FamilyName = seat.FamilyName,
                        TypeName = seat.TypeName,
                        AddedWidth = seat.AddedWidth,
                        Width = seat.Width,
                        IsReplacement = false,
                        SeatGroupCount = seat.SeatGroupCount,
                        IsUserLocked = seat.IsUserLocked
                    };
                }

                // Running total used only for the length check below.
                totalCheck += item.TotalWidth;
                result.Add(item);
            }

            // Validate total width against row length.
            // Fixed width mode: if total exceeds row length, return null to trigger failure.
            // Tolerance: small epsilon to allow rounding differences.
            var epsilon = Math.Pow(10, -SystemSettings.PlanRound);
            // Epsilon is 10 to the power of minus PlanRound, so PlanRound 4 lets the total exceed
            // the row length by up to 0.0001 before the list is rejected.
            if (totalCheck > rowLength + epsilon)
            {
                // Null tells Calculate the row overflows; Calculate turns it into a failed result.
                return null;
            }

            return result;
        }

        /// <summary>
        /// Calculates total width for validation.
        /// </summary>
        private double CalculateTotalWidth(IList<ExistingSeatData> seats, double replacementWidth, double standardAddLength)
        {
            // Standard add length is ALWAYS added first (start of row - end standard before first seat)
            var total = standardAddLength;

            // Same sum as BuildFinalSeatList uses, but without tolerance, for the fixed-mode check
            // per point.
            for (var i = 0; i < seats.Count; i++)
            {
                if (seats[i].IsConsumed)
                {
                    continue;
                }

                // Replaced seats count at the given replacement width, which the caller passes
                // with the gap included.
                if (seats[i].IsLocked && seats[i].IsSelected)
                {
                    total += replacementWidth;
                }
                else
                {
                    total += seats[i].TotalWidth;
                }
            }

            return total;
        }

        /// <summary>
        /// Gets the standard add length for a family type.
        /// With an end standard: StandardWidth + 2 * (EndStandardWidth - StandardWidth).
        /// Otherwise with a shared standard: StandardWidth. Otherwise 0.
        /// </summary>
        private double GetStandardAddLength(ExistingSeatData seat)
        {
            // Read from the type of the seat's placed instance, not from the SeatFamilyType lists
            // used for resizing.
            var familySymbol = seat.FamilyInstance.Symbol;

            // Yes/no parameters are read as integers; any non-zero value converts to true, and a
            // missing parameter counts as false.
            var hasEndStandard = Convert.ToBoolean(familySymbol.GetTypeParameter(RevitSystemSettings.HasEndStandardGuid)?.AsInteger() ?? 0);
            var isSharedStandard = Convert.ToBoolean(familySymbol.GetTypeParameter(RevitSystemSettings.IsSharedStandardGuid)?.AsInteger() ?? 0);
            // Widths default to 0 when the parameter is absent.
            var standardWidth = familySymbol.GetTypeParameter(RevitSystemSettings.StandardWidthGuid)?.AsDouble() ?? 0;
            var endStandardWidth = familySymbol.GetTypeParameter(RevitSystemSettings.EndStandardWidthGuid)?.AsDouble() ?? 0;

            if (hasEndStandard)
            {
                // End standards take precedence over the shared flag: standard 2 and end standard
                // 3 inches give 2 + (3 - 2) * 2 = 4 inches.
                return standardWidth + (endStandardWidth - standardWidth) * 2;
            }

            if (isSharedStandard)
            {
                // A shared standard adds one standard width.
                return standardWidth;
            }

            // Neither flag set: nothing is added before the seats.
            return 0.0;
        }

        /// <summary>
        /// Tries to add more seats of the replacement type to fill empty space in the row.
        /// Only called when AdjustWidths is true.
        /// Calculates how many full seats can fit after all existing seats (replaced + unselected),
        /// then tries to upsize them to fill the remaining space.
        /// </summary>
        private IList<ReplacementSeatInfo> TryAddFillSeats(
            IList<ReplacementSeatInfo> finalList,
            double rowLength,
            double standardAddLength,
            int originalLogicalCount,
            string rowDesc)
        {
            // Calculate total width of all existing seats in the final list
            var currentTotal = standardAddLength;
            // Sums the standard length and every entry, replacements included, as
            // BuildFinalSeatList does.
            foreach (var item in finalList)
            {
                currentTotal += item.TotalWidth;
            }

            var remaining = rowLength - currentTotal;
            var replacementTotalWidth = _replacementWidth + _replacementAddedWidth;

            // Less than one full replacement seat of space, a negative value included, adds
            // nothing.
            if (remaining < replacementTotalWidth)
            {
                LogCommands.LogVerbose(LogPath,
                    $"TryAddFillSeats: Row '{rowDesc}' - Remaining={remaining * 12:F2}\" < " +
                    $"ReplacementTotal={replacementTotalWidth * 12:F2}\", no seats to add");
                return finalList;
            }

            // Calculate how many full seats can fit in the remaining space
            var seatsToAdd = (int)(remaining / replacementTotalWidth);

            // Parity awareness: adding seats changes logical count, verify it preserves
            // the original logical parity. For ganged seats, the logical count change
            // is seatsToAdd * EffectiveSeatCount, not seatsToAdd.
            var replacementLogicalCount = EffectiveSeatCount(_replacementType.SeatGroupCount);
            // seatsToAdd is the whole number of replacement seats that fit, truncated, so 50
            // inches free with 21 inch seats gives 2. Under parity it is lowered until the
            // projected logical count matches the original parity: original 12, current 11, single
            // seats and 2 to add gives 13, so 1 is added for 12.
            if (_preserveRowParity && seatsToAdd > 0)
            {
                var currentLogicalCount = finalList.Sum(s => EffectiveSeatCount(s.SeatGroupCount));

                // Try decreasing seatsToAdd until parity is preserved
                while (seatsToAdd > 0)
                {
                    // Each added seat contributes its effective SeatGroupCount; with an even
                    // count, adding seats never changes parity, so a row whose parity already
                    // differs drops to zero here.
                    var projectedLogicalCount = currentLogicalCount + (seatsToAdd * replacementLogicalCount);
                    if (projectedLogicalCount % 2 == originalLogicalCount % 2)
                    {
                        break;
                    }
                    seatsToAdd--;
                }
            }

            // Reached when the parity loop lowered the count to zero; the list is returned
            // unchanged.
            if (seatsToAdd <= 0)
            {
                LogCommands.LogVerbose(LogPath,
                    $"TryAddFillSeats: Row '{rowDesc}' - No seats can be added (parity constraint)");
                return finalList;
            }

            LogCommands.LogVerbose(LogPath,
                $"TryAddFillSeats: Row '{rowDesc}' - Adding {seatsToAdd} seat(s) " +
                $"({_replacementType.FamilyName} : {_replacementType.TypeName}, {replacementTotalWidth * 12:F2}\" each)");

            // Find the last REPLACEMENT entry in finalList and insert after it
            // (at the end of the list if there is none).
            var insertIdx = finalList.Count;
            // Fill seats go right after the last replacement entry: entries E, R, R, E get them
            // from index 3; a list without replacements gets them at the end.
            for (var idx = finalList.Count - 1; idx >= 0; idx--)
            {
                if (finalList[idx].IsReplacement)
                {
                    insertIdx = idx + 1;
                    break;
                }
            }

            // Works on a copy so the caller's list is left as it was; inserting at insertIdx + i
            // keeps the added seats in one contiguous block.
            var newList = new List<ReplacementSeatInfo>(finalList);
            for (var i = 0; i < seatsToAdd; i++)
            {
                // Each added seat starts at the replacement type's own width and gap.
                newList.Insert(insertIdx + i, new ReplacementSeatInfo
                {
                    FamilyName = _replacementType.FamilyName,
                    TypeName = _replacementType.TypeName,
                    AddedWidth = _replacementAddedWidth,
                    Width = _replacementWidth,
                    IsReplacement = true,
                    SeatGroupCount = _replacementType.SeatGroupCount
                });
            }

            // Now that seats were added, try to upsize them to fill any remaining gap
            // Calculate total with the new seats
            var newTotal = standardAddLength;
            foreach (var item in newList)
            {
                newTotal += item.TotalWidth;
            }

            var afterFillRemaining = rowLength - newTotal;
            // The leftover is now under one replacement seat; only the added seats are upsized to
            // use it, existing entries stay untouched.
            if (afterFillRemaining > 0)
            {
                // Candidates are the selected types of the replacement family, so an added seat
                // may end up a different type from the replacements beside it.
                var selectedTypes = GetFamilyTypeWidths(_replacementType.FamilyName);
                // Walks only the inserted block and stops once the space is used.
                for (var i = insertIdx; i < insertIdx + seatsToAdd && afterFillRemaining > 0; i++)
                {
                    var seat = newList[i];
                    // Find largest type that fits in the remaining space
                    TypeWidthInfo? bestUpsize = null;
                    foreach (var type in selectedTypes)
                    {
                        // Same rule as FindBestLargerType: the widest selected type wider than the
                        // seat and no wider than its width plus the space left.
                        if (type.Width > seat.Width && type.Width <= seat.Width + afterFillRemaining)
                        {
                            if (bestUpsize == null || type.Width > bestUpsize.Value.Width)
                            {
                                bestUpsize = type;
                            }
                        }
                    }

                    if (bestUpsize != null)
                    {
                        var widthGain = bestUpsize.Value.Width - seat.Width;
                        afterFillRemaining -= widthGain;
                        LogCommands.LogVerbose(LogPath,
                            $"TryAddFillSeats: Upsized added seat [{i}] from {seat.TypeName} ({seat.Width * 12:F2}\") " +
                            $"to {bestUpsize.Value.TypeName} ({bestUpsize.Value.Width * 12:F2}\"), " +
                            $"gained {widthGain * 12:F2}\"");
                        // Replaces the entry with a new one that keeps family, gap and group count
                        // and switches type and width.
                        newList[i] = new ReplacementSeatInfo
                        {
                            FamilyName = seat.FamilyName,
                            TypeName = bestUpsize.Value.TypeName,
                            AddedWidth = seat.AddedWidth,
                            Width = bestUpsize.Value.Width,
                            IsReplacement = true,
                            SeatGroupCount = seat.SeatGroupCount
                        };
                    }
                }
            }

            LogCommands.LogVerbose(LogPath,
                $"TryAddFillSeats: Row '{rowDesc}' - Added {seatsToAdd} seat(s), " +
                $"remaining space={afterFillRemaining * 12:F2}\"");

            // The new list's length counts the fill seats, which flows into the seat count of the
            // success result.
            return newList;
        }

        /// <summary>
        /// Returns logical seat count (treats zero/negative as 1).
        /// </summary>
        private static int EffectiveSeatCount(int seatGroupCount)
        {
            // A SeatGroupCount of 0 or less counts as one seat, so 0 gives 1 and 3 gives 3, and an
            // unset value never drops a seat from the parity sums.
            return seatGroupCount <= 0 ? 1 : seatGroupCount;
        }
    }

}
