using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Pure calculation service for "Update All Seats" replacement.
    /// Takes an existing row + config flags, returns a SeatReplacementResult.
    /// No Revit API transactions — only reads family/type widths from the document.
    ///
    /// Steps (in order):
    ///   1. Adjust widths → downsize seats to the next smaller type while over
    ///   2. Seat count change → remove seats from the end of the row while still over
    ///   3. Adjust widths → upsize seats if under
    ///   4. Seat count change → add fill seats of the most common type if room remains
    ///   5. Preserve parity → fail if the odd/even seat count changed
    /// </summary>
    public class UpdateRowCalculator
    {
        private readonly Document _doc;
        private readonly bool _adjustWidths;
        private readonly bool _allowSeatCountChange;
        private readonly bool _preserveRowParity;

        /// <summary>Cached available type widths per family name.</summary>
        private readonly Dictionary<string, IList<TypeWidthInfo>> _familyTypeCache =
            new Dictionary<string, IList<TypeWidthInfo>>();

        private static readonly string LogPath = typeof(UpdateRowCalculator).FullName;

        public UpdateRowCalculator(Document doc, bool adjustWidths, bool allowSeatCountChange, bool preserveRowParity)
        {
            _doc = doc;
            _adjustWidths = adjustWidths;
            _allowSeatCountChange = allowSeatCountChange;
            _preserveRowParity = preserveRowParity;
            LogCommands.LogVerbose(LogPath,
                $"Calculator init: AdjustWidths={_adjustWidths}, " +
                $"AllowSeatCountChange={_allowSeatCountChange}, " +
                $"PreserveRowParity={_preserveRowParity}");
        }

        /// <summary>
        /// Computes the replacement plan for a single row.
        /// </summary>
        public SeatReplacementResult Calculate(ReplacementRowData rowData)
        {
            string rowDesc = rowData.RowReference.RowIdentifier?.Description ?? "Unknown";
            IList<ExistingSeatData> seats = rowData.Seats;
            double rowLength = rowData.RowLength;

            // Compute total width of existing seats (including endStandard aware widths)
            double standardAddLength = GetStandardAddLength(seats.First());
            double totalSeatWidth = standardAddLength;
            foreach (var seat in seats)
            {
                totalSeatWidth += seat.TotalWidth;
            }

            double excess = totalSeatWidth - rowLength;
            // Parity is measured in logical seats, not list entries: a group with SeatGroupCount 3
            // counts as three, and 0 or less counts as one. Two entries of counts 3 and 1 give 4,
            // which is Even.
            int originalLogicalCount = seats.Sum(s => EffectiveSeatCount(s.SeatGroupCount));
            string originalParity = originalLogicalCount % 2 == 0 ? "Even" : "Odd";

            LogCommands.LogVerbose(LogPath,
                $"Calculate: Row '{rowDesc}' - {seats.Count} seats, " +
                $"TotalWidth={totalSeatWidth * 12:F2}\", RowLength={rowLength * 12:F2}\", " +
                $"Excess={excess * 12:F2}\", OriginalLogical={originalLogicalCount} ({originalParity})");

            for (int i = 0; i < seats.Count; i++)
            {
                var seat = seats[i];
                string lockTag = seat.IsUserLocked ? " [USER LOCKED]" : "";
                LogCommands.LogVerbose(LogPath,
                    $"  Seat[{i}]: {seat.FamilyName} : {seat.TypeName}, " +
                    $"Width={seat.Width * 12:F2}\", Gap={seat.AddedWidth * 12:F2}\", " +
                    $"Total={seat.TotalWidth * 12:F2}\"{lockTag}");
            }

            // Tolerance in internal length units (the logs multiply by 12 to show inches, so the
            // units are feet). With PlanRound = 3 this is 0.001, so an excess of 0.0004 still
            // counts as fitting.
            double epsilon = Math.Pow(10, -Seating.SystemSettings.PlanRound);

            // Downsize seats if enabled and needed
            if (_adjustWidths && excess > epsilon)
            {
                // Downsizing rewrites TypeName and Width on the caller's ExistingSeatData objects
                // in place, so the same rowData reflects this plan afterwards and should not be
                // fed into another Calculate call as if it were untouched.
                excess = DownsizeSeats(seats, excess, rowDesc);
            }

            // Remove seats if seat count change allowed
            int seatsRemoved = 0;
            // Removal runs only after downsizing, so seats are first narrowed and only dropped
            // when narrowing could not free enough width.
            if (_allowSeatCountChange && excess > epsilon)
            {
                seatsRemoved = RemoveSeats(seats, ref excess, rowDesc);
            }

            // Check if we still don't fit
            if (excess > epsilon)
            {
                LogCommands.LogVerbose(LogPath,
                    $"Calculate: Row '{rowDesc}' - FAILED: Still {excess * 12:F2}\" over after adjustment");
                return SeatReplacementResult.Failed(
                    rowData.RowReference,
                    rowDesc,
                    $"Cannot fit seats in row. {excess * 12:F1}\" over capacity. " +
                    "Enable more adjustment options to resolve.");
            }

            // If widths adjustable and under, upsize seats
            if (_adjustWidths)
            {
                // Recomputed here because downsizing and removal have changed widths and marked
                // seats consumed; consumed seats no longer count toward the row.
                double totalUpdatedWidth = CalculateTotalWidth(seats, standardAddLength);
                double remaining = rowLength - totalUpdatedWidth;

                if (remaining > epsilon)
                {
                    UpsizeSeats(seats, remaining, rowDesc);
                }
            }

            // Build final seat list
            var finalSeats = BuildFinalSeatList(seats, rowLength, standardAddLength);
            // A null list means the kept seats plus the standard allowance exceed the row length
            // by more than the tolerance.
            if (finalSeats == null)
            {
                LogCommands.LogVerbose(LogPath,
                    $"Calculate: Row '{rowDesc}' - FAILED: Final seat list exceeds row length");
                return SeatReplacementResult.Failed(
                    rowData.RowReference,
                    rowDesc,
                    "Final seat list exceeds row length after adjustment.");
            }

            // If seat count change allowed, try adding fill seats
            int seatsAdded = 0;
            if (_allowSeatCountChange)
            {
                // Fill seats are appended after the kept seats, so everything from newFillIndex
                // onward is new.
                var (newFillIndex, updatedList) = TryAddFillSeats(finalSeats, seats, rowLength, standardAddLength, originalLogicalCount, rowDesc);
                // When nothing is added the returned index equals the list count, which makes
                // seatsAdded zero.
                seatsAdded = updatedList.Count - newFillIndex;
                finalSeats = updatedList;
            }

            // Dump final seat list with widths and gaps
            LogCommands.LogVerbose(LogPath,
                $"Calculate: Row '{rowDesc}' - Final seat list ({finalSeats.Count} seats):");
            double usedWidth = standardAddLength;
            for (int i = 0; i < finalSeats.Count; i++)
            {
                var fs = finalSeats[i];
                usedWidth += fs.TotalWidth;
                LogCommands.LogVerbose(LogPath,
                    $"  Final[{i}]: {fs.FamilyName} : {fs.TypeName}, " +
                    $"Width={fs.Width * 12:F2}\", Gap={fs.AddedWidth * 12:F2}\", " +
                    $"Total={fs.TotalWidth * 12:F2}\"");
            }
            LogCommands.LogVerbose(LogPath,
                $"  StandardAdd={standardAddLength * 12:F2}\" + Seats={usedWidth * 12:F2}\" " +
                $"vs RowLength={rowLength * 12:F2}\" " +
                $"(Remaining={(rowLength - usedWidth) * 12:F2}\")");

            // Parity check
            if (_preserveRowParity)
            {
                int finalLogicalCount = finalSeats.Sum(s => EffectiveSeatCount(s.SeatGroupCount));
                string finalParity = finalLogicalCount % 2 == 0 ? "Even" : "Odd";
                LogCommands.LogVerbose(LogPath,
                    $"Calculate: Row '{rowDesc}' - Parity check: " +
                    $"Original={originalLogicalCount} ({originalParity}), " +
                    $"Final={finalLogicalCount} ({finalParity})");
                // Only the odd/even state has to match; 7 going to 5 passes, while 7 going to 6
                // fails the row.
                if (originalLogicalCount % 2 != finalLogicalCount % 2)
                {
                    LogCommands.LogVerbose(LogPath,
                        $"Calculate: Row '{rowDesc}' - FAILED: Parity changed " +
                        $"from {originalParity} to {finalParity}");
                    return SeatReplacementResult.Failed(
                        rowData.RowReference,
                        rowDesc,
                        $"Adjustment would change row from {originalParity} ({originalLogicalCount}) " +
                        $"to {finalParity} ({finalLogicalCount}) seat count. " +
                        "Uncheck 'Preserve row even/odd seat count' to allow this.");
                }
            }

            return SeatReplacementResult.Succeeded(
                rowData.RowReference, rowDesc, seatsAdded, seatsRemoved, finalSeats.Count, finalSeats);
        }

        /// <summary>
        /// Downsizes seats to the next smaller available type to free up excess width.
        /// Processes seats from the ends of the row inward.
        /// Skips user-locked and consumed seats.
        /// </summary>
        private double DownsizeSeats(IList<ExistingSeatData> seats, double excess, string rowDesc)
        {
            var adjustable = new List<int>();
            for (int i = 0; i < seats.Count; i++)
            {
                if (!seats[i].IsUserLocked && !seats[i].IsConsumed)
                    adjustable.Add(i);
            }

            // Integer middle index: 6 seats give 3, 5 seats give 2.
            int center = seats.Count / 2;
            // Furthest from the middle first, so the ends shrink before central seats. For 6 seats
            // the distances are 3,2,1,0,1,2 and the stable sort visits indices 0, 1, 5, 2, 4, 3.
            var order = adjustable.OrderByDescending(index => Math.Abs(index - center)).ToList();

            LogCommands.LogVerbose(LogPath,
                $"DownsizeSeats: Row '{rowDesc}' - {order.Count} adjustable seats, " +
                $"excess={excess * 12:F2}\"");

            foreach (int idx in order)
            {
                // Each step frees a whole type difference, so excess can finish below zero; the
                // loop stops at the first seat that covers what is left.
                if (excess <= 0) break;

                var seat = seats[idx];
                var nextSmaller = FindNextSmallerType(seat.FamilyName, seat.TypeName, seat.Width);
                if (nextSmaller == null) continue;

                double reduction = seat.Width - nextSmaller.Value.Width;
                // Guards against a smaller type whose width equals or exceeds the current one,
                // which would not free any width.
                if (reduction <= 0) continue;

                LogCommands.LogVerbose(LogPath,
                    $"  Downsize Seat[{idx}]: {seat.TypeName} ({seat.Width * 12:F2}\") -> " +
                    $"{nextSmaller.Value.TypeName} ({nextSmaller.Value.Width * 12:F2}\"), " +
                    $"saving {reduction * 12:F2}\"");

                excess -= reduction;
                seat.TypeName = nextSmaller.Value.TypeName;
                seat.Width = nextSmaller.Value.Width;
            }

            LogCommands.LogVerbose(LogPath,
                $"DownsizeSeats: Row '{rowDesc}' - after downsize, excess={excess * 12:F2}\"");
            return excess;
        }

        /// <summary>
        /// Removes seats from the end of the row (last index first) until the
        /// excess is covered. Skips user-locked and consumed seats.
        /// When parity preservation is on and an odd number of seats was
        /// removed, one more seat of an odd group count is removed from that same end.
        /// </summary>
        private int RemoveSeats(IList<ExistingSeatData> seats, ref double excess, string rowDesc)
        {
            int seatsRemoved = 0;
            int logicalRemoved = 0;

            LogCommands.LogVerbose(LogPath,
                $"RemoveSeats: Row '{rowDesc}' - excess={excess * 12:F2}\", " +
                $"removing from HR end");

            // Walks from the last index backwards and stops as soon as the excess is covered;
            // removing a whole seat can leave excess well below zero.
            for (int idx = seats.Count - 1; idx >= 0 && excess > 0; idx--)
            {
                if (seats[idx].IsUserLocked || seats[idx].IsConsumed) continue;

                double seatWidth = seats[idx].TotalWidth;

                // Seats are marked consumed rather than deleted, so indices stay valid for later
                // steps, and every later step skips consumed entries.
                seats[idx].IsConsumed = true;
                excess -= seatWidth;
                seatsRemoved++;
                logicalRemoved += EffectiveSeatCount(seats[idx].SeatGroupCount);

                LogCommands.LogVerbose(LogPath,
                    $"  Removed Seat[{idx}]: {seats[idx].FamilyName} : {seats[idx].TypeName}, " +
                    $"freed {seatWidth * 12:F2}\", remaining excess={excess * 12:F2}\"");
            }

            // Handle parity: if the logical count removed is odd and parity preservation is on,
            // remove one more seat of an odd group count (a pair would not change it) from that same end
            if (_preserveRowParity && logicalRemoved % 2 != 0)
            {
                for (int idx = seats.Count - 1; idx >= 0; idx--)
                {
                    if (seats[idx].IsUserLocked || seats[idx].IsConsumed || EffectiveSeatCount(seats[idx].SeatGroupCount) % 2 == 0) continue;

                    double extraWidth = seats[idx].TotalWidth;
                    seats[idx].IsConsumed = true;
                    excess -= extraWidth;
                    seatsRemoved++;

                    LogCommands.LogVerbose(LogPath,
                        $"  Parity removal Seat[{idx}]: {seats[idx].FamilyName} : {seats[idx].TypeName}, " +
                        $"freed {extraWidth * 12:F2}\" (parity adjustment)");
                    break;
                }
            }

            LogCommands.LogVerbose(LogPath,
                $"RemoveSeats: Row '{rowDesc}' - {seatsRemoved} seat(s) removed, " +
                $"excess={excess * 12:F2}\"");
            return seatsRemoved;
        }

        /// <summary>
        /// Upsizes seats to use remaining row width.
        /// Distributes leftover to middle seats first (center-balanced).
        /// Skips user-locked and consumed seats.
        /// </summary>
        private void UpsizeSeats(IList<ExistingSeatData> seats, double remaining, string rowDesc)
        {
            var adjustable = new List<int>();
            for (int i = 0; i < seats.Count; i++)
            {
                if (!seats[i].IsUserLocked && !seats[i].IsConsumed)
                    adjustable.Add(i);
            }

            int center = seats.Count / 2;
            // Nearest to the middle first, the reverse of downsizing, so central seats get the
            // extra width before the ends.
            var order = adjustable.OrderBy(index => Math.Abs(index - center)).ToList();

            LogCommands.LogVerbose(LogPath,
                $"UpsizeSeats: Row '{rowDesc}' - {order.Count} adjustable seats, " +
                $"remaining={remaining * 12:F2}\"");

            foreach (int idx in order)
            {
                if (remaining <= 0) break;

                var seat = seats[idx];
                // The seat can grow to use up to (current width + remaining) of the row
                double maxAllocation = seat.Width + remaining;
                var bestLarger = FindBestLargerType(seat.FamilyName, seat.TypeName, seat.Width, maxAllocation);
                if (bestLarger == null) continue;

                double gain = bestLarger.Value.Width - seat.Width;
                // Skips a candidate that would not add width.
                if (gain <= 0) continue;

                LogCommands.LogVerbose(LogPath,
                    $"  Upsize Seat[{idx}]: {seat.TypeName} ({seat.Width * 12:F2}\") -> " +
                    $"{bestLarger.Value.TypeName} ({bestLarger.Value.Width * 12:F2}\"), " +
                    $"gained {gain * 12:F2}\"");

                remaining -= gain;
                seat.TypeName = bestLarger.Value.TypeName;
                seat.Width = bestLarger.Value.Width;
            }

            LogCommands.LogVerbose(LogPath,
                $"UpsizeSeats: Row '{rowDesc}' - after upsize, remaining={remaining * 12:F2}\"");
        }

        /// <summary>
        /// After downsizing/upsizing, adds as many seats of the most common
        /// type as fit in the leftover row width (one fewer if that would
        /// change parity). Returns the index where additional seats start
        /// (for counting purposes) and the updated list.
        /// </summary>
        private (int, IList<ReplacementSeatInfo>) TryAddFillSeats(
            IList<ReplacementSeatInfo> seatList,
            IList<ExistingSeatData> originalSeats,
            double rowLength,
            double standardAddLength,
            int originalLogicalCount,
            string rowDesc)
        {
            // Calculate current total width including standard add length
            double usedWidth = standardAddLength;
            foreach (var s in seatList)
            {
                usedWidth += s.TotalWidth;
            }
            // Leftover room after the kept seats and the standard allowance.
            double remaining = rowLength - usedWidth;

            // Find the most common type to use as fill
            var fillType = GetMostCommonSeatType(originalSeats);
            // A fill seat occupies its width plus its added gap.
            double fillWidth = fillType.Width + fillType.AddedWidth;

            // Also stops when the fill type has zero width, which would otherwise divide by zero
            // below.
            if (fillWidth <= 0 || remaining < fillWidth)
            {
                LogCommands.LogVerbose(LogPath,
                    $"TryAddFillSeats: Row '{rowDesc}' - remaining={remaining * 12:F2}\", " +
                    $"fillWidth={fillWidth * 12:F2}\" - cannot fit any");
                return (seatList.Count, seatList);
            }

            // Calculate how many fill seats we can add
            int maxAdditional = (int)Math.Floor(remaining / fillWidth);
            if (maxAdditional <= 0) return (seatList.Count, seatList);

            // Parity check: only add if it would preserve (or if parity check off)
            if (_preserveRowParity && maxAdditional > 0)
            {
                // Count what the parity would be after adding fill seats
                int currentFinalCount = seatList.Sum(s => EffectiveSeatCount(s.SeatGroupCount));
                int fillCountPerSeat = EffectiveSeatCount(fillType.SeatGroupCount);
                int totalAfter = currentFinalCount + (maxAdditional * fillCountPerSeat);
                // Drops one fill seat when the projected logical count would flip parity; with 3
                // possible fill seats of one logical seat each, this leaves 2.
                if (originalLogicalCount % 2 != totalAfter % 2)
                {
                    // Can't add without changing parity; reduce to one less
                    maxAdditional--;
                    LogCommands.LogVerbose(LogPath,
                        $"TryAddFillSeats: Row '{rowDesc}' - parity adjustment, reduced to {maxAdditional}");
                }
            }

            if (maxAdditional <= 0) return (seatList.Count, seatList);

            LogCommands.LogVerbose(LogPath,
                $"TryAddFillSeats: Row '{rowDesc}' - adding {maxAdditional} x " +
                $"{fillType.FamilyName} : {fillType.TypeName} ({fillType.Width * 12:F2}\")");

            int addStartIndex = seatList.Count;
            // Copies the list so the one passed in is not modified.
            var updatedList = new List<ReplacementSeatInfo>(seatList);
            for (int i = 0; i < maxAdditional; i++)
            {
                updatedList.Add(new ReplacementSeatInfo
                {
                    FamilyName = fillType.FamilyName,
                    TypeName = fillType.TypeName,
                    Width = fillType.Width,
                    AddedWidth = fillType.AddedWidth,
                    IsReplacement = false,
                    SeatGroupCount = fillType.SeatGroupCount
                });
            }

            // If adjust widths enabled, also try upsizing the fill seats
            if (_adjustWidths)
            {
                double newTotal = standardAddLength;
                foreach (var s in updatedList)
                {
                    newTotal += s.TotalWidth;
                }
                double newRemaining = rowLength - newTotal;
                if (newRemaining > 0)
                {
                    var typeWidths = GetFamilyTypeWidths(fillType.FamilyName);
                    // Fill seats are upsized in order from the first one added, each taking the
                    // largest type that fits the shrinking leftover.
                    for (int i = addStartIndex; i < updatedList.Count && newRemaining > 0; i++)
                    {
                        double maxAlloc = updatedList[i].Width + newRemaining;
                        var bestLarger = FindBestLargerType(fillType.FamilyName,
                            updatedList[i].TypeName, updatedList[i].Width, maxAlloc);
                        if (bestLarger != null)
                        {
                            double gain = bestLarger.Value.Width - updatedList[i].Width;
                            LogCommands.LogVerbose(LogPath,
                                $"  Upsize fill[{i}]: {updatedList[i].TypeName} -> " +
                                $"{bestLarger.Value.TypeName}, gained {gain * 12:F2}\"");
                            updatedList[i].Width = bestLarger.Value.Width;
                            updatedList[i].TypeName = bestLarger.Value.TypeName;
                            newRemaining -= gain;
                        }
                    }
                }
            }

            return (addStartIndex, updatedList);
        }

        /// <summary>
        /// Gets the most common seat type (most instances) from the original seats.
        /// Used as the "fill" type when adding seats.
        /// </summary>
        private ReplacementSeatInfo GetMostCommonSeatType(IList<ExistingSeatData> seats)
        {
            var mostCommon = seats
                .Where(s => !s.IsConsumed && !s.IsUserLocked)
                .GroupBy(s => new { s.FamilyName, s.TypeName })
                .OrderByDescending(g => g.Count())
                .FirstOrDefault();

            // Falls back to the first seat when every seat is consumed or locked; on an empty list
            // First() throws.
            var best = mostCommon?.First() ?? seats.First();
            return new ReplacementSeatInfo
            {
                FamilyName = best.FamilyName,
                TypeName = best.TypeName,
                Width = best.Width,
                AddedWidth = best.AddedWidth,
                SeatGroupCount = best.SeatGroupCount,
                IsReplacement = false
            };
        }

        /// <summary>
        /// Calculates total width of non-consumed seats plus standard add length.
        /// </summary>
        private double CalculateTotalWidth(IList<ExistingSeatData> seats, double standardAddLength)
        {
            double total = standardAddLength;
            for (int i = 0; i < seats.Count; i++)
            {
                if (!seats[i].IsConsumed)
                    total += seats[i].TotalWidth;
            }
            return total;
        }

        /// <summary>
        /// Builds the final list of ReplacementSeatInfo from non-consumed ExistingSeatData entries.
        /// Returns null if the resulting total width exceeds the row length.
        /// </summary>
        private IList<ReplacementSeatInfo> BuildFinalSeatList(IList<ExistingSeatData> seats, double rowLength, double standardAddLength)
        {
            var result = new List<ReplacementSeatInfo>();
            double totalWidth = standardAddLength;

            foreach (var seat in seats)
            {
                if (seat.IsConsumed) continue;

                var newSeat = new ReplacementSeatInfo
                {
                    FamilyName = seat.FamilyName,
                    TypeName = seat.TypeName,
                    AddedWidth = seat.AddedWidth,
                    Width = seat.Width,
                    IsReplacement = false,
                    SeatGroupCount = seat.SeatGroupCount,
                    IsUserLocked = seat.IsUserLocked
                };
                totalWidth += newSeat.TotalWidth;
                result.Add(newSeat);
            }

            double epsilon = Math.Pow(10, -Seating.SystemSettings.PlanRound);
            // The same tolerance as in Calculate, so a total that passed there is not rejected
            // here by rounding.
            if (totalWidth > rowLength + epsilon)
                return null;

            return result;
        }

        /// <summary>
        /// Gets the standard add length from the first seat's type parameters.
        /// </summary>
        private double GetStandardAddLength(ExistingSeatData seat)
        {
            var symbol = seat.FamilyInstance.Symbol;
            var hasEndStandard = System.Convert.ToBoolean(
                PBRevitUtils.Families.FamilyCommands.GetTypeParameter(symbol, RevitSystemSettings.HasEndStandardGuid)?.AsInteger() ?? 0);
            var isSharedStandard = System.Convert.ToBoolean(
                PBRevitUtils.Families.FamilyCommands.GetTypeParameter(symbol, RevitSystemSettings.IsSharedStandardGuid)?.AsInteger() ?? 0);
            var standardWidth = PBRevitUtils.Families.FamilyCommands.GetTypeParameter(symbol, RevitSystemSettings.StandardWidthGuid)?.AsDouble() ?? 0;
            var endStandardWidth = PBRevitUtils.Families.FamilyCommands.GetTypeParameter(symbol, RevitSystemSettings.EndStandardWidthGuid)?.AsDouble() ?? 0;

            // With an end standard the allowance is one standard plus the extra width at both
            // ends: standard 0.1 and end standard 0.15 give 0.1 + 0.05 × 2 = 0.2.
            if (hasEndStandard)
                return standardWidth + (endStandardWidth - standardWidth) * 2;
            // A shared standard adds one standard width; a type with neither flag adds nothing.
            if (isSharedStandard)
                return standardWidth;
            return 0;
        }
        /// <summary>
        /// Returns the effective logical seat count from a SeatGroupCount.
        /// Defaults to 1 when the value is zero or negative (non-group seats).
        /// </summary>
        private int EffectiveSeatCount(int seatGroupCount)
        {
            return seatGroupCount <= 0 ? 1 : seatGroupCount;
        }

        /// <summary>
        /// Gets all available type widths for a family, cached per family name.
        /// Only includes types that are "selected" (shown in the Types tab).
        /// </summary>
        private IList<TypeWidthInfo> GetFamilyTypeWidths(string familyName)
        {
            // The cache lives as long as this calculator, so each family's types are read from the
            // document once per run.
            if (_familyTypeCache.TryGetValue(familyName, out var cached))
                return cached;

            // Use the same data source as the Types tab — filtered by SelectedTypes in settings
            var allFamilies = SeatFamily.GetSeatFamiliesFromDocument(_doc, true);
            var family = allFamilies?.FirstOrDefault(f => f.FamilyName == familyName);

            if (family == null)
            {
                // An unknown family is cached as an empty list, so later lookups skip the
                // document, and downsizing or upsizing does nothing for its seats.
                _familyTypeCache[familyName] = new List<TypeWidthInfo>();
                return _familyTypeCache[familyName];
            }

            // Get types that are selected (in SelectedTypes config)
            var familyTypes = SeatFamilyType.GetSeatFamilyTypes(family);
            if (familyTypes == null)
            {
                _familyTypeCache[familyName] = new List<TypeWidthInfo>();
                return _familyTypeCache[familyName];
            }
            var typeWidths = new List<TypeWidthInfo>();
            foreach (var ft in familyTypes)
            {
                // Only types marked selected can be chosen, so a seat's current type may be
                // missing from this list.
                if (!ft.IsSelected) continue; // Only include types shown in the Types tab
                var width = PBRevitUtils.Families.FamilyCommands.GetTypeParameter(ft.Family, RevitSystemSettings.SeatWidthGuid)?.AsDouble() ?? 0;
                typeWidths.Add(new TypeWidthInfo { TypeName = ft.TypeName, Width = width });
            }

            // Sorted narrowest first; the finder methods scan the whole list and do not depend on
            // this order.
            typeWidths = typeWidths.OrderBy(t => t.Width).ToList();
            _familyTypeCache[familyName] = typeWidths;

            LogCommands.LogVerbose(LogPath,
                $"GetFamilyTypeWidths: '{familyName}' - {typeWidths.Count} default types " +
                $"(of {familyTypes.Count} total): " +
                string.Join(", ", typeWidths.Select(t => $"{t.TypeName}={t.Width * 12:F2}\"")));

            return typeWidths;
        }

        /// <summary>
        /// Finds the next smaller width type for a family relative to the current type's width.
        /// Returns null if the current type is already the smallest.
        /// </summary>
        private TypeWidthInfo? FindNextSmallerType(string familyName, string currentTypeName, double currentWidth)
        {
            var types = GetFamilyTypeWidths(familyName);
            TypeWidthInfo? best = null;
            foreach (var t in types)
            {
                // Skips the seat's own type by name, and the strict less-than below also ignores
                // other types of equal width.
                if (t.TypeName == currentTypeName) continue;
                if (t.Width < currentWidth)
                {
                    // Picks the widest type narrower than the current seat, the smallest possible
                    // step down.
                    if (!best.HasValue || t.Width > best.Value.Width)
                        best = t;
                }
            }
            return best;
        }

        /// <summary>
        /// Finds the best (largest) width type that fits within maxWidth,
        /// within the same family, excluding the current type.
        /// </summary>
        private TypeWidthInfo? FindBestLargerType(string familyName, string currentTypeName, double currentWidth, double maxWidth)
        {
            var types = GetFamilyTypeWidths(familyName);
            TypeWidthInfo? best = null;
            foreach (var t in types)
            {
                if (t.TypeName == currentTypeName) continue;
                // A candidate must be strictly wider than the current seat and no wider than
                // maxWidth; the widest such type wins.
                if (t.Width > currentWidth && t.Width <= maxWidth)
                {
                    if (!best.HasValue || t.Width > best.Value.Width)
                        best = t;
                }
            }
            return best;
        }

        /// <summary>
        /// Cached width info for a seat type within its family.
        /// </summary>
        private struct TypeWidthInfo
        {
            public string TypeName;
            public double Width;
        }
    }
}
