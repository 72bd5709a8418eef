/*
 * When a user edits the venue, plan area or row identifier text parameters on a seat family
 * instance, those values are copied into the seat's RowReference extensible storage and onto every
 * other seat of the same row. Execute handles only modified elements and takes one seat per row in
 * each batch. It updates the stored descriptions and, when any change, writes the values to the
 * sibling seats and records their ids. A batch made only of recorded siblings returns at once. An
 * exception turns the auto-update user setting off, and IsSuppressed lets other code switch the
 * updater off without changing settings.
 */
using Autodesk.Revit.DB;
using ELDALIA.PBRevitUtils.Families;
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    public class SeatLocationUpdater : IUpdater
    {
        private static AddInId _addinId;
        private static UpdaterId _updaterId;
        /// <summary>
        /// Static state is shared across all Execute calls; the processed rows start over with each
        /// pass, and the sibling set is emptied as each pass ends, so a later edit of a sibling is synced.
        /// </summary>
        private static readonly string LogPath = typeof(SeatLocationUpdater).FullName;

        // Component-level suppression
        public static bool IsSuppressed { get; set; } = false;

        // Tracks RowReference.UniqueId values that have already been processed in this Execute() pass
        // to prevent redundant writes caused by schema StringMap writes triggering re-entrant callbacks.
        private static readonly HashSet<string> _processedRowReferences = new HashSet<string>();

        // Tracks individual ElementIds that were updated as siblings, to prevent redundant processing.
        private static readonly HashSet<ElementId> _processedSiblingIds = new HashSet<ElementId>();

        /// <summary>
        /// Constructing another instance replaces the static ids, and all instances share the
        /// sibling and row sets.
        /// </summary>
        public SeatLocationUpdater(AddInId id)
        {
            _addinId = id;
            _updaterId = new UpdaterId(_addinId, new Guid("A1B2C3D4-5678-9ABC-DEF0-1234567890AB"));
        }

        public void Execute(UpdaterData data)
        {
            // Reassigned for each row, so it reflects only the row handled last, not the whole
            // pass.
            var changesMade = false;
            if (IsSuppressed)
            {
                LogCommands.LogVerbose(LogPath, "Execute: Suppressed, skipping");
                return;
            }

            // The user setting is checked on every call, so turning Auto Update Location off,
            // including by the catch below, stops all later syncing.
            if (!UserSettings.Instance.AutoUpdateLocation)
            {
                LogCommands.LogVerbose(LogPath, "Execute: Auto Update Location disabled in settings, skipping");
                return;
            }

            var doc = data.GetDocument();
            var modifiedIds = data.GetModifiedElementIds();

            if (modifiedIds.Count == 0)
                return;

            LogCommands.LogVerbose(LogPath, $"Execute: {modifiedIds.Count} element(s) modified");

            // Reset sibling tracking only when starting a new user edit (not on sibling-triggered re-invocations)
            if (_processedSiblingIds.Count > 0 && modifiedIds.All(id => _processedSiblingIds.Contains(id)))
            {
                LogCommands.LogVerbose(LogPath, $"Execute: All {modifiedIds.Count} elements are previously processed siblings, skipping cascade");
                return;
            }

            // A batch sharing no ids with the tracked siblings is a new user edit, so the sibling
            // set starts over; a partial overlap keeps it.
            if (_processedSiblingIds.Count > 0 && !modifiedIds.Any(id => _processedSiblingIds.Contains(id)))
            {
                _processedSiblingIds.Clear();
            }

            _processedRowReferences.Clear();
            try
            {
                // Loaded once per pass, and only when some row actually changed, then reused for
                // every later row in the batch.
                IList<SeatFamilyElement> allSeats = null;

                foreach (var elementId in modifiedIds)
                {
                    if (_processedSiblingIds.Contains(elementId))
                    {
                        LogCommands.LogVerbose(LogPath, $"Execute: Element {elementId} already updated as sibling, skipping");
                        continue;
                    }

                    var element = doc.GetElement(elementId);

                    // Elements that are not instances, and instances that fail the seat family
                    // check, are ignored.
                    if (!(element is FamilyInstance fi) || !SeatFamily.IsValidSeatFamily(element))
                    {
                        LogCommands.LogVerbose(LogPath, $"Execute: Element {elementId} is not a valid seat family, skipping");
                        continue;
                    }

                    // Seats without schema data or without a stored RowReference cannot be synced
                    // and are skipped.
                    var seatData = SeatFamilyElement.GetSeatFamilyElementDataFromSchema(fi);
                    if (seatData?.RowReference == null)
                    {
                        LogCommands.LogVerbose(LogPath, $"Execute: Seat {elementId} has no RowReference schema data, skipping");
                        continue;
                    }

                    var rowRefId = seatData.RowReference.UniqueId;

                    // Skip if this row was already processed in this Execute() pass
                    if (_processedRowReferences.Contains(rowRefId))
                    {
                        LogCommands.LogVerbose(LogPath, $"Execute: Row '{rowRefId}' already processed in this pass, skipping seat {elementId}");
                        continue;
                    }
                    // The row is marked before its values are read. If its first seat in the batch
                    // has only null values or needs no change, the row's other seats in the same
                    // batch are skipped as well.
                    _processedRowReferences.Add(rowRefId);

                    // A missing parameter, or one with no string value, reads as null, and null
                    // means leave that value untouched both in the schema and on the siblings.
                    var venueValue = ReadParameterValue(fi, RevitSystemSettings.VenueGuid);
                    var planAreaValue = ReadParameterValue(fi, RevitSystemSettings.AreaNameGuid);
                    var rowIdValue = ReadParameterValue(fi, RevitSystemSettings.RowIdentifierGuid);

                    LogCommands.LogVerbose(LogPath, $"Execute: Seat {elementId} parameter values - Venue='{venueValue}', " +
                        $"PlanArea='{planAreaValue}', RowId='{rowIdValue}'");

                    if (venueValue == null && planAreaValue == null && rowIdValue == null)
                    {
                        LogCommands.LogVerbose(LogPath, $"Execute: All location values null for seat {elementId}, skipping");
                        continue;
                    }

                    var rowRef = seatData.RowReference;
                    // All three updates run before the results are combined, so none is skipped by
                    // short-circuiting; when both venue and plan area change, AddPlanArea is
                    // called twice.
                    var venueChanged = UpdateVenueInSchema(rowRef, venueValue);
                    var planAreaChanged = UpdatePlanAreaInSchema(rowRef, planAreaValue);
                    var rowIdChanged = UpdateRowIdentifierInSchema(rowRef, rowIdValue);

                    changesMade = venueChanged || planAreaChanged || rowIdChanged;

                    if (!changesMade)
                    {
                        LogCommands.LogVerbose(LogPath, $"Execute: No schema changes needed for row '{rowRefId}'");
                        continue;
                    }

                    if (allSeats == null)
                        allSeats = SeatFamilyElement.GetSeatFamilyElementsFromDocument(doc);

                    // The triggering seat is excluded from the siblings because its parameters
                    // already hold these values.
                    UpdateSiblingSeats(allSeats, rowRef, elementId,
                        venueValue, planAreaValue, rowIdValue);

                    LogCommands.LogVerbose(LogPath, $"Execute: Synced location data for row '{rowRef.RowIdentifier?.Description}' " +
                        $"(RowRef: {rowRefId})");
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop, so the remaining seats in the batch are not visited.
                LogCommands.LogError("SeatLocationUpdater.Execute", ex);
                // Disable auto update to persist and prevent crash loops
                UserSettings.SetAutoUpdateLocation(false);
                LogCommands.LogVerbose(LogPath, "Execute: Updater disabled due to exception. Re-enable via Settings > User Defaults > Miscellaneous Settings > Auto Update Location.");
            }
            // Runs after a normal finish and after a caught exception, so each full pass ends with
            // an empty sibling set.
            _processedSiblingIds.Clear();
        }

        public UpdaterId GetUpdaterId()
        {
            return _updaterId;
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.FreeStandingComponents;
        }

        public string GetUpdaterName()
        {
            return "Seat Location Updater";
        }

        public string GetAdditionalInformation()
        {
            return "Seat Location Updater: Syncs manual seat location parameter changes to the RowReference extensible storage and propagates to all seats in the row.";
        }

        /// <summary>
        /// Looks the parameter up by its GUID and returns its string value, or null when the
        /// parameter is not found.
        /// </summary>
        private string ReadParameterValue(FamilyInstance fi, Guid paramGuid)
        {
            var param = FamilyCommands.GetInstanceParameter(fi, paramGuid);
            return param?.AsString();
        }

        /// <summary>
        /// Returns false for a null value, an unchanged description, or a row without a plan area
        /// or venue. Otherwise it renames the venue held by the plan area, stores that plan area
        /// back through AddPlanArea and returns its result. Descriptions are compared with ordinal,
        /// case-sensitive ==, so "hall" against "Hall" counts as a change.
        /// </summary>
        private bool UpdateVenueInSchema(RowReference rowReference, string newVenueDescription)
        {
            if (newVenueDescription == null) return false;

            var currentVenue = rowReference.PlanArea?.Venue;
            if (currentVenue != null && currentVenue.Description == newVenueDescription)
                return false;

            if (rowReference.PlanArea?.Venue != null)
            {
                LogCommands.LogVerbose(LogPath, $"UpdateVenueInSchema: '{currentVenue?.Description}' -> '{newVenueDescription}'");
                rowReference.PlanArea.Venue.Description = newVenueDescription;
                return rowReference.AddPlanArea(rowReference.PlanArea);
            }

            return false;
        }

        /// <summary>
        /// The plan area follows the same rule: a null value, an equal description or a missing
        /// plan area gives false; otherwise the description is set on the existing PlanArea object,
        /// which is re-added to the row reference.
        /// </summary>
        private bool UpdatePlanAreaInSchema(RowReference rowReference, string newPlanAreaDescription)
        {
            if (newPlanAreaDescription == null) return false;

            var currentPlanArea = rowReference.PlanArea;
            if (currentPlanArea != null && currentPlanArea.Description == newPlanAreaDescription)
                return false;

            if (currentPlanArea != null)
            {
                LogCommands.LogVerbose(LogPath, $"UpdatePlanAreaInSchema: '{currentPlanArea.Description}' -> '{newPlanAreaDescription}'");
                currentPlanArea.Description = newPlanAreaDescription;
                return rowReference.AddPlanArea(currentPlanArea);
            }

            return false;
        }

        /// <summary>
        /// The row identifier follows the same rule and stores the renamed identifier through
        /// AddRowIdentifier; a row reference without an identifier is left alone.
        /// </summary>
        private bool UpdateRowIdentifierInSchema(RowReference rowReference, string newRowIdDescription)
        {
            if (newRowIdDescription == null) return false;

            var currentRowId = rowReference.RowIdentifier;
            if (currentRowId != null && currentRowId.Description == newRowIdDescription)
                return false;

            if (currentRowId != null)
            {
                LogCommands.LogVerbose(LogPath, $"UpdateRowIdentifierInSchema: '{currentRowId.Description}' -> '{newRowIdDescription}'");
                currentRowId.Description = newRowIdDescription;
                return rowReference.AddRowIdentifier(currentRowId);
            }

            return false;
        }

        /// <summary>
        /// Siblings are seats whose RowReference has the same UniqueId as the edited row, excluding
        /// the triggering seat. Only non-null values are written, a seat lacking a parameter skips
        /// that write, and every sibling is recorded whatever was written.
        /// </summary>
        private void UpdateSiblingSeats(IList<SeatFamilyElement> allSeats, RowReference rowReference,
            ElementId triggeringElementId, string venueValue, string planAreaValue, string rowIdValue)
        {
            if (allSeats == null) return;

            var sibSeats = allSeats
                .Where(s => s.RowReference.UniqueId == rowReference.UniqueId)
                .Where(s => s.FamilyInstance.Id != triggeringElementId)
                .ToList();

            LogCommands.LogVerbose(LogPath, $"UpdateSiblingSeats: Updating {sibSeats.Count} sibling seat(s) in row");

            foreach (var sibSeat in sibSeats)
            {
                if (venueValue != null)
                    FamilyCommands.GetInstanceParameter(sibSeat.FamilyInstance, RevitSystemSettings.VenueGuid)?.Set(venueValue);

                if (planAreaValue != null)
                    FamilyCommands.GetInstanceParameter(sibSeat.FamilyInstance, RevitSystemSettings.AreaNameGuid)?.Set(planAreaValue);

                if (rowIdValue != null)
                    FamilyCommands.GetInstanceParameter(sibSeat.FamilyInstance, RevitSystemSettings.RowIdentifierGuid)?.Set(rowIdValue);

                // Recording the sibling lets it be skipped if it comes later in this pass.
                _processedSiblingIds.Add(sibSeat.FamilyInstance.Id);
            }
        }
    }
}
