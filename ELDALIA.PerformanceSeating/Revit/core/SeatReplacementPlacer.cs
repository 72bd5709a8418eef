using Autodesk.Revit.DB;
using ELDALIA.PBRevitUtils.Families;
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using ELDALIA.PerformanceSeating.UI;
using PerformanceSeating.Seating.Revit;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Deletes existing seats and places calculated replacement seats.
    /// 
    /// After deletion and new seat placement, restores user locks on seats
    /// that were explicitly locked by user. System-created locked seats
    /// (splits, clears) are not restored.
    /// 
    /// The operation proceeds in this order:
    /// 1. Clear the PlacementOrientationManager cache
    /// 2. Delete all existing seats in the row
    /// 3. Create RevitSeat objects for the replacement types (pre-built mode)
    /// 4. Create RevitRow with PreBuiltSeats path (bypasses AddSeats)
    /// 5. Number seats sequentially
    /// 6. Place each seat at its calculated X position with correct orientation
    /// </summary>
    public class SeatReplacementPlacer
    {
        private readonly Document _doc;

        public SeatReplacementPlacer(Document doc)
        {
            _doc = doc;
        }

        // ================================================================
        // PUBLIC METHODS
        // ================================================================

        /// <summary>
        /// Deletes existing seats and places the replacement seats.
        /// </summary>
        /// <param name="result">The calculation result containing the final seat list.</param>
        /// <param name="existingSeats">The existing seats to delete (from validator).</param>
        /// <param name="rowCalcParameters">The row calc parameters from user defaults.</param>
        /// <returns>True if placement succeeded.</returns>
        public bool PlaceReplacementRow(
            SeatReplacementResult result,
            IList<ExistingSeatData> existingSeats,
            RowCalcParameters rowCalcParameters)
        {
            // Any failure after this point returns false, and the sub-transaction undoes what was done,
            // so a failure after the delete step leaves the row with its seats.
            RowReference rowRef = result.RowReference;

            try
            {
                using SubTransaction placement = new SubTransaction(_doc);
                placement.Start();

                // Clear the orientation cache
                SeatFamilyElement.ClearPlacementOrientationCache();

                // Delete existing seats
                LogCommands.LogVerbose(LogPath,
                    $"PlaceReplacementRow: Deleting {existingSeats.Count} existing seats");
                // Deleting first means the replacement seats are placed into an empty row.
                DeleteExistingSeats(existingSeats);

                // Create RevitSeat objects for replacement types
                LogCommands.LogVerbose(LogPath,
                    $"PlaceReplacementRow: Creating {result.FinalSeatList.Count} RevitSeat objects");

                var newRevitSeats = CreateRevitSeats(result.FinalSeatList);
                // CreateRevitSeats returns null as soon as one seat fails, so a row is never
                // placed with only some of its seats.
                if (newRevitSeats == null || newRevitSeats.Count == 0)
                {
                    LogCommands.LogError("SeatReplacementPlacer: Failed to create RevitSeat objects");
                    return false;
                }

                // Create RevitRow with pre-built seats
                Row.SetDefaultCalc(UserSettings.Instance.DefaultPlanCalc);
                Row.SetDefaultSort(UserSettings.Instance.DefaultSortOrder);

                LogCommands.LogVerbose(LogPath,
                    $"PlaceReplacementRow: Creating RevitRow (pre-built mode)");

                // This constructor takes pre-built seats, so the row layout comes from the
                // calculation result instead of being laid out again.
                var revitRow = new RevitRow(rowRef, newRevitSeats);
                SetElevation(revitRow, rowCalcParameters);

                // Number the seats
                LogCommands.LogVerbose(LogPath,
                    $"PlaceReplacementRow: Numbering seats");
                // Numbering happens before placement so the seats carry their numbers when they
                // are placed.
                revitRow.NumberSeats();

                // Place the seats
                LogCommands.LogVerbose(LogPath,
                    $"PlaceReplacementRow: Placing seats");
                revitRow.PlaceSeats();

                // Restore user locks on seats that were explicitly locked by user.
                // Filler seats are always locked by AddSeats; we restore only those
                // where IsUserLocked == true from the pre-deletion capture.
                RestoreUserLocks(revitRow.Seats, result.FinalSeatList);
                placement.Commit();

                LogCommands.LogVerbose(LogPath,
                    $"PlaceReplacementRow: Placement complete");
                return true;
            }
            catch (Exception ex)
            {
                LogCommands.LogError("SeatReplacementPlacer.PlaceReplacementRow", ex);
                return false;
            }
        }

        // ================================================================
        // ELEVATION
        // ================================================================

        internal static void SetElevation(RevitRow row, RowCalcParameters rowCalcParameters)
        {
            // A null parameter set falls back to the reference plane, the same as the
            // ReferencePlane and None cases.
            if (rowCalcParameters == null)
            {
                row.SectionGeometry.SetToReferencePlane();
                return;
            }

            switch (rowCalcParameters.RowElevation)
            {
                case RowElevation.Floor:
                    if (!row.SectionGeometry.SetToFloor(
                            rowCalcParameters.FloorDirection,
                            rowCalcParameters.ElevationCategories))
                    {
                        // A missing floor is recorded as a row error, not an exception, so
                        // placement still goes ahead.
                        row.RowErrors.Add(new RowError(
                            RowErrorType.Elevation,
                            "No floor elevation found"));
                    }
                    break;

                case RowElevation.Workplane:
                    row.SectionGeometry.SetToReferencePlane();
                    break;

                case RowElevation.None:
                    row.SectionGeometry.SetToReferencePlane();
                    break;
            }
        }

        // ================================================================
        // LOCK RESTORATION
        // ================================================================

        /// <summary>
        /// Restores PB_Seat_Lock = 1 on seats that were explicitly locked by user
        /// before replacement. Uses IsUserLocked flag captured during calculation.
        /// 
        /// Filler seats are always locked (by AddSeats bookkeeping) but their
        /// IsUserLocked is false — the user can adjust them during future placement.
        /// Split and clear seats are only locked when the user explicitly set a
        /// boundary near their focus. Those restored seats get locked again.
        /// 
        /// Called AFTER PlaceSeats so seats are in the document with real positions.
        /// </summary>
        private void RestoreUserLocks(
            IList<RevitSeat> placedSeats,
            IList<ReplacementSeatInfo> finalSeatList)
        {
            if (placedSeats == null || finalSeatList == null)
                return;

            // Pairs seats by index, which assumes the placed seats keep the order of
            // FinalSeatList; if the counts differ, the extra seats are ignored.
            int count = Math.Min(placedSeats.Count, finalSeatList.Count);

            for (int i = 0; i < count; i++)
            {
                if (!finalSeatList[i].IsUserLocked)
                    continue;

                var fi = placedSeats[i].SeatElement?.FamilyInstance;
                if (fi == null)
                    continue;

                // Restore PB_Seat_Lock = 1
                var lockParam = FamilyCommands.GetInstanceParameter(fi,
                    RevitSystemSettings.SeatLockGuid);
                // A read-only or missing lock parameter is skipped silently, so that seat stays
                // unlocked.
                if (lockParam != null && !lockParam.IsReadOnly)
                {
                    lockParam.Set(1);
                    LogCommands.LogVerbose(LogPath,
                        $"RestoreUserLocks: Re-applied PB_Seat_Lock to seat[{i}] " +
                        $"({finalSeatList[i].FamilyName} : {finalSeatList[i].TypeName})");
                }
            }
        }

        // ================================================================
        // INTERNAL HELPERS
        // ================================================================

        /// <summary>
        /// Deletes all existing seat family instances in the row.
        /// </summary>
        private void DeleteExistingSeats(IList<ExistingSeatData> existingSeats)
        {
            var idsToDelete = existingSeats
                .Select(s => s.FamilyInstance.Id)
                .Where(id => id != null && id != ElementId.InvalidElementId)
                .ToList();

            foreach (var id in idsToDelete)
            {
                try
                {
                    // Each delete has its own try/catch, so one element that fails to delete does
                    // not stop the rest from being deleted.
                    _doc.Delete(id);
                }
                catch (Exception ex)
                {
                    LogCommands.LogError(
                        $"SeatReplacementPlacer.DeleteExistingSeats: Failed to delete element {id}", ex);
                }
            }
        }

        /// <summary>
        /// Creates RevitSeat objects from the calculated seat info list.
        /// </summary>
        private IList<RevitSeat> CreateRevitSeats(IList<ReplacementSeatInfo> seatInfoList)
        {
            var seats = new List<RevitSeat>();

            foreach (var info in seatInfoList)
            {
                try
                {
                    var seat = new RevitSeat(info.FamilyName, info.TypeName, _doc, info.AddedWidth);
                    seats.Add(seat);
                }
                catch (Exception ex)
                {
                    LogCommands.LogError(
                        $"SeatReplacementPlacer.CreateRevitSeats: Failed to create RevitSeat for " +
                        $"{info.FamilyName} - {info.TypeName}", ex);
                    // Returning null on the first failure discards seats already built, which
                    // makes the caller fail the whole row.
                    return null;
                }
            }

            return seats;
        }

        private static readonly string LogPath = typeof(SeatReplacementPlacer).FullName;
    }
}
