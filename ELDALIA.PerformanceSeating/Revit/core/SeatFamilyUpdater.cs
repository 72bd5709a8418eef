/*
 * Revit dynamic updater for seat family changes. It is identified by a fixed GUID under the add-in
 * id and reports its name, description and FreeStandingComponents priority to Revit.
 */
using Autodesk.Revit.DB;
using ELDALIA.PerformanceSeating.Seating.Revit;
using System;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    public class SeatFamilyUpdater : IUpdater
    {
        private static AddInId _addinId;
        private static UpdaterId _updaterId;

        /// <summary>
        /// The ids are static, so constructing another updater replaces the id that every instance
        /// returns from GetUpdaterId.
        /// </summary>
        public SeatFamilyUpdater(AddInId id)
        {
            _addinId = id;
            _updaterId = new UpdaterId(_addinId, new Guid("30A01893-CF4D-48D3-B039-4C38A12C6822"));
        }

        public void Execute(UpdaterData data)
        {
            var doc = data.GetDocument();

            var addedIds = data.GetAddedElementIds();
            var modifiedIds = data.GetModifiedElementIds();
            var deletedIds = data.GetDeletedElementIds();

            if (addedIds.Count > 0)
            {
                return;
            }

            if (modifiedIds.Count > 0)
            {
                return;
            }

            if (deletedIds.Count > 0)
            {
                return;
            }
        }

        public UpdaterId GetUpdaterId()
        {
            return _updaterId;
        }

        /// <summary>
        /// Revit uses this priority to order this updater relative to other updaters reacting to
        /// the same change.
        /// </summary>
        public ChangePriority GetChangePriority()
        {
            return ChangePriority.FreeStandingComponents;
        }

        public string GetUpdaterName()
        {
            return "Seat Family Updater";
        }

        public string GetAdditionalInformation()
        {
            return "Seat Family Updater:  Monitors seat families for changes or deletions that will affect the application.";
        }
    }
}
