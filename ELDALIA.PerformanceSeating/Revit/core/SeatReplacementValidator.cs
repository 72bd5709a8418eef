using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using PerformanceSeating.Seating.Revit;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Validates user seat selection, reads seat data from schema,
    /// groups by row, and identifies which seats to keep vs. remove.
    /// 
    /// User-locked seats are removed from the selected set with a warning.
    /// All other seats in a selected row are always kept.
    /// </summary>
    public class SeatReplacementValidator
    {
        private readonly UIDocument _uidoc;
        private readonly Document _doc;

        public SeatReplacementValidator(UIDocument uidoc)
        {
            _uidoc = uidoc;
            _doc = uidoc.Document;
        }

        // ================================================================
        // SEAT SELECTION
        // ================================================================

        /// <summary>
        /// Gets the user's selected seats. Uses pre-selection if available,
        /// otherwise prompts the user to pick seats.
        /// Returns null if user cancels or the pre-selection holds no valid seats.
        /// </summary>
        public IList<FamilyInstance> GetSelectedSeats()
        {
            try
            {
                // GetPreSelectedSeats has three results: an empty list means nothing was selected,
                // null means the selection held no seats, and a non-empty list holds the valid
                // seats.
                IList<FamilyInstance> preSelectedSeats = GetPreSelectedSeats();

                if (preSelectedSeats != null && preSelectedSeats.Count > 0)
                {
                    return preSelectedSeats;
                }
                else if (preSelectedSeats != null && preSelectedSeats.Count == 0)
                {
                    // Nothing was pre-selected
                    return PromptUserForSeats();
                }
                else
                {
                    // Elements were selected but none were valid seats
                    // GetPreSelectedSeats already showed an error message
                    return null;
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return null;
            }
        }

        // ================================================================
        // BUILD ROW DATA
        // ================================================================

        /// <summary>
        /// Builds ReplacementRowData instances grouped by row.
        /// Reads seat data from the schema entity on each selected seat.
        /// Fetches ALL seats in each row and identifies which were selected.
        /// Seats are ordered by their distance from the row's HL end point.
        /// 
        /// User-locked seats are removed from the selected set with a warning.
        /// </summary>
        public IList<ReplacementRowData> BuildRowData(IList<FamilyInstance> selectedSeats)
        {
            // Read seat data from schema
            var seatDataList = SeatSchema.GetSeatElementData(selectedSeats);

            // Null or empty schema data stops the whole command here with an error dialog.
            if (seatDataList == null || seatDataList.Count == 0)
            {
                // Schema data not found — old seats from before schema was implemented
                DialogOk.Show(
                    "Could not read seat data from the selected seats. " +
                    "Seats may not have been placed by this application.",
                    "Seat Data Error", DialogImage.Error);
                return null;
            }

            // Build lookup of selected element IDs
            var selectedIds = new HashSet<ElementId>(
                selectedSeats.Select(s => s.Id));

            // Group by row
            var grouped = seatDataList.GroupBy(s => s.RowReference.UniqueId).ToList();

            var result = new List<ReplacementRowData>();

            foreach (var group in grouped)
            {
                var rowRef = group.First().RowReference;
                string rowDescription = rowRef.RowIdentifier?.Description ?? "Unknown";

                // Fetch ALL seats in this row from document
                var allSeatsInRow = GetAllSeatsInRow(rowRef);

                // A row with no seats found is dropped from the results without a dialog.
                if (allSeatsInRow == null || allSeatsInRow.Count == 0)
                {
                    LogCommands.LogVerbose(LogPath,
                        $"BuildRowData: Row '{rowDescription}' - no seats found, skipping");
                    continue;
                }

                // Order all seats by position along row curve
                bool ordered = OrderSeatsByPosition(allSeatsInRow, rowRef);
                if (!ordered)
                    continue; // Skipped due to missing focus point — already logged

                // Identify which indices correspond to selected seats and check for user locks
                var selectedIndices = new List<int>();
                int skippedLockedCount = 0;

                for (int i = 0; i < allSeatsInRow.Count; i++)
                {
                    // Matches by element id against the original selection, so seats that were
                    // filtered out of the schema data are never marked selected.
                    bool isUserSelected = selectedIds.Contains(allSeatsInRow[i].FamilyInstance.Id);

                    if (isUserSelected)
                    {
                        // Check if seat is user-locked — skip it with warning
                        if (allSeatsInRow[i].IsUserLocked)
                        {
                            skippedLockedCount++;
                            LogCommands.LogVerbose(LogPath,
                                $"BuildRowData: Row '{rowDescription}' - Seat[{i}] is user-locked, " +
                                $"removing from selection");
                            continue;
                        }
                        allSeatsInRow[i].IsSelected = true;
                        selectedIndices.Add(i);
                    }
                }

                // Log warning about skipped locked seats
                if (skippedLockedCount > 0)
                {
                    LogCommands.LogVerbose(LogPath,
                        $"BuildRowData: Row '{rowDescription}' - {skippedLockedCount} user-locked seat(s) " +
                        $"removed from selection");
                }

                // Only include rows that have at least one valid selected seat
                if (selectedIndices.Count > 0)
                {
                    result.Add(new ReplacementRowData(
                        rowRef, allSeatsInRow, selectedIndices));

                    LogCommands.LogVerbose(LogPath,
                        $"BuildRowData: Row '{rowDescription}' - {allSeatsInRow.Count} total seats, " +
                        $"{selectedIndices.Count} selected (indices: {string.Join(",", selectedIndices)}), " +
                        $"RowLength={rowRef.Curve.GeometryCurve.Length * 12.0:F2}\"");

                    // Log each seat for diagnostics
                    for (int i = 0; i < allSeatsInRow.Count; i++)
                    {
                        var seat = allSeatsInRow[i];
                        string flags = "";
                        if (seat.IsSelected) flags += " [SELECTED]";
                        if (seat.IsUserLocked) flags += " [USER LOCKED]";

                        LogCommands.LogVerbose(LogPath,
                            $"  Seat[{i}]: {seat.FamilyName} : {seat.TypeName}, " +
                            $"Width={seat.Width * 12.0:F2}\", Gap={seat.AddedWidth * 12.0:F2}\", " +
                            $"Total={seat.TotalWidth * 12.0:F2}\"{flags}");
                    }
                }
            }

            if (result.Count == 0)
            {
                DialogOk.Show(
                    "No valid seats found in the selection.",
                    "Selection Error", DialogImage.Error);
                return null;
            }

            return result;
        }

        // ================================================================
        // INTERNAL HELPERS
        // ================================================================

        private IList<FamilyInstance> GetPreSelectedSeats()
        {
            var selectedSeats = new List<FamilyInstance>();
            ICollection<ElementId> selectedIds = _uidoc.Selection.GetElementIds();

            if (selectedIds.Count > 0)
            {
                foreach (ElementId id in selectedIds)
                {
                    Element element = _doc.GetElement(id);
                    // Non-seat elements are skipped, so a mixed selection keeps only its seats.
                    if (SeatFamily.IsValidSeatFamily(element))
                    {
                        selectedSeats.Add(element as FamilyInstance);
                    }
                    // Silently skip non-seat elements.
                }

                // If we had a selection but none were valid seats, inform the user
                // and return null to signal this is an error, not "no selection"
                if (selectedIds.Count > 0 && selectedSeats.Count == 0)
                {
                    DialogOk.Show(
                        "The selected elements are not valid seat families.",
                        "Invalid Selection", DialogImage.Error);
                    // Null here tells GetSelectedSeats the selection was invalid, so the user is
                    // not prompted to pick again.
                    return null;
                }
            }

            return selectedSeats;
        }

        private IList<FamilyInstance> PromptUserForSeats()
        {
            var filter = new SeatSelectionFilter();
            IList<Reference> references = _uidoc.Selection.PickObjects(
                ObjectType.Element, filter, "Select seats to replace");

            if (references == null || references.Count == 0)
                return null;

            var selectedSeats = new List<FamilyInstance>();
            foreach (Reference r in references)
            {
                var element = _doc.GetElement(r.ElementId) as FamilyInstance;
                if (element != null && SeatFamily.IsValidSeatFamily(element))
                {
                    selectedSeats.Add(element);
                }
            }

            // Returns null, not an empty list, so the caller treats it as a cancel.
            return selectedSeats.Count > 0 ? selectedSeats : null;
        }

        /// <summary>
        /// Gets all seat family instances belonging to a specific row from the document.
        /// Filters by either venue ID (preferred) or row unique ID.
        /// </summary>
        private IList<ExistingSeatData> GetAllSeatsInRow(RowReference rowReference)
        {
            IList<SeatFamilyElement> allSeatsInRow;

            // When the row's plan area has a venue, seats are also filtered by venue id, which
            // keeps rows with the same unique id in other venues out.
            if (rowReference.PlanArea?.Venue != null)
            {
                var allSeatsInDoc = SeatFamilyElement.GetSeatFamilyElementsFromDocument(_doc);
                if (allSeatsInDoc == null) return null;

                allSeatsInRow = allSeatsInDoc
                    .Where(s => s.Venue.Id == rowReference.PlanArea.Venue.Id)
                    .Where(s => s.RowReference.UniqueId == rowReference.UniqueId)
                    .ToList();
            }
            else
            {
                var allSeatsInDoc = SeatFamilyElement.GetSeatFamilyElementsFromDocument(_doc);
                if (allSeatsInDoc == null) return null;

                allSeatsInRow = allSeatsInDoc
                    .Where(s => s.RowReference.UniqueId == rowReference.UniqueId)
                    .ToList();
            }

            // Convert to ExistingSeatData
            return allSeatsInRow
                .Select(s => new ExistingSeatData(s))
                .ToList();
        }

        /// <summary>
        /// Orders seats by their position along the row's curve.
        /// Uses the row's HLEndPoint as the start of the curve and calculates
        /// distance to each seat's location point.
        /// Returns false if the row's focus point is missing — the row is corrupt
        /// and should be skipped with an error rather than processed with wrong data.
        /// </summary>
        private bool OrderSeatsByPosition(
            IList<ExistingSeatData> seats, RowReference rowReference)
        {
            var hlEndPoint = rowReference.HLEndPoint;

            if (hlEndPoint == null)
            {
                LogCommands.LogError(
                    $"{LogPath}.OrderSeatsByPosition: Row " +
                    $"'{rowReference.RowIdentifier?.Description ?? rowReference.UniqueId}' " +
                    "has no focus point — row reference schema data may be missing or corrupt. " +
                    "Skipping row.");
                return false;
            }

            foreach (var seat in seats)
            {
                var locationPoint = seat.FamilyInstance.Location as LocationPoint;
                if (locationPoint != null)
                {
                    var seatPoint = locationPoint.Point;
                    // Straight-line distance from the HL end point is used as the order; on
                    // strongly curved rows this can differ from the true distance along the curve.
                    seat.PositionAlongCurve = hlEndPoint.DistanceTo(seatPoint);
                }
            }

            // Sort by position along curve
            var ordered = seats.OrderBy(s => s.PositionAlongCurve).ToList();
            for (int i = 0; i < ordered.Count; i++)
            {
                // The list is rewritten in place because the caller keeps using this same list
                // after the call.
                seats[i] = ordered[i];
            }

            return true;
        }

        private static readonly string LogPath = typeof(SeatReplacementValidator).FullName;
    }
}
