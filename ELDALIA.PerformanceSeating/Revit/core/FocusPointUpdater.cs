/*
 * Keeps focus point family instances in a Revit document uniquely named and keeps the
 * seat-properties focus point list current. Revit calls Execute with the ids added, modified or
 * deleted in a transaction. Added focus points get the next numbered name and the selected venue's
 * id. Modified ones whose name clashes are renamed and an error dialog is shown. Any deletion
 * rebuilds the list. A name is the project's focus point name, its separator and a number one
 * above the highest already in use.
 */
using Autodesk.Revit.DB;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.PBRevitUtils.Families;
using ELDALIA.PBRevitUtils.Exceptions;
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using System;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    public class FocusPointUpdater : IUpdater
    {
        /// <summary>
        /// Every constructor call overwrites these static ids and Instance, so they describe the
        /// last updater constructed.
        /// </summary>
        private static AddInId _addinId;
        private static UpdaterId _updaterId;
        public static FocusPointUpdater Instance { get; private set; }

        public FocusPointUpdater(AddInId id)
        {
            _addinId = id;
            _updaterId = new UpdaterId(_addinId, new Guid("83BFDE37-8FEE-4B1B-A90B-66B45B79559F"));

            Instance = this;
        }

        public void Execute(UpdaterData data)
        {
            var doc = data.GetDocument();

            var addedIds = data.GetAddedElementIds();
            var modifiedIds = data.GetModifiedElementIds();
            var deletedIds = data.GetDeletedElementIds();

            if (addedIds.Count > 0)
            {
                foreach (var id in addedIds)
                {
                    Element el = doc.GetElement(id);

                    // The type test comes first because a FocusPoint is built from a
                    // FamilyInstance; other added elements are ignored.
                    if (el is FamilyInstance && FocusPointFamilyType.IsValidFocusPointFamily(el))
                    {
                        var fp = new FocusPoint(el as FamilyInstance);

                        // Venue data and the list refresh follow only when the name parameter
                        // exists and accepted the new value; otherwise the element keeps the name
                        // it was placed with.
                        if(UpdateFocusPointName(fp, out string fpName))
                        {
                            if (!UpdateFocusPointSchema(fp, SeatLocationPageViewModel.CurrentViewModel.SelectedVenue))
                            {
                                LogCommands.LogError(GetUpdaterName(), new FocusPointNameException("Focus Point Schema Error"));
                                DialogOk.Show("Error in Focus Point placement data.  Please re-initialize the project.", "Focus Point Error", DialogImage.Error);
                            }

                            doc.Regenerate();
                            SeatPropertiesPageViewModel.UpdateFocusPointItems(fpName);
                        }
                    }
                }
            }

            if (modifiedIds.Count > 0)
            {
                foreach (var id in modifiedIds)
                {
                    Element el = doc.GetElement(id);

                    if (FocusPointFamilyType.IsValidFocusPointFamily(el))
                    {
                        var fp = new FocusPoint(el as FamilyInstance);

                        // A name shared with another focus point is replaced by a newly numbered
                        // one rather than restored, and the user is then told; a distinct name
                        // only needs the list refreshed.
                        if (!FocusPoint.NameInDocumentIsDistinct(fp))
                        {
                            UpdateFocusPointName(new FocusPoint(el as FamilyInstance), out string fpName);
                            doc.Regenerate();
                            SeatPropertiesPageViewModel.UpdateFocusPointItems(fpName);
                            LogCommands.LogError(GetUpdaterName(), new FocusPointNameException("Duplicate Name Error"));
                            DialogOk.Show("Error:  Focus Point Names Cannot Be Duplicated", "Focus Point Error", DialogImage.Error);
                        }
                        else
                        {
                            doc.Regenerate();
                            SeatPropertiesPageViewModel.UpdateFocusPointItems(fp.Name);
                        }
                    }
                }
            }

            if (deletedIds.Count > 0)
            {
                // Deleted elements can no longer be read, so the whole list is refreshed without a
                // name.
                SeatPropertiesPageViewModel.UpdateFocusPointItems();
            }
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
            return "Focus Point Updater";
        }

        public string GetAdditionalInformation()
        {
            return "Focus Point Updater:  Attempts to ensure each focus point placed in Document has distinct Name value";
        }

        /// <summary>
        /// Returns true with the written name only when the instance parameter found by the focus
        /// point name GUID exists and Set accepts the value; otherwise it returns false and null.
        /// </summary>
        private bool UpdateFocusPointName(FocusPoint fp, out string name)
        {
            var doc = fp.Family.Document;

            // increment by 1
            var fpIteration = GetFocusPointNameIteration(doc) + 1;

            // Example: name "FP", separator "-" and existing "FP-1" and "FP-3" give iteration 3
            // and the name "FP-4".
            var fpName = $"{ProjectSettings.Instance.FocusPointName}" +
                         $"{ProjectSettings.Instance.FocusPointNameSeparator}" +
                         $"{fpIteration}";

            var nameParam = FamilyCommands.GetInstanceParameter(fp.Family, RevitSystemSettings.FocusPointNameGuid);

            if (nameParam != null && nameParam.Set(fpName))
            {
                name = fpName;
                return true;
            }

            name = null;
            return false;
        }

        /// <summary>
        /// Scans every focus point in the document, including the one being named, and keeps the
        /// largest number among names whose text before the separator equals the project name; it
        /// returns 0 when none match.
        /// </summary>
        private int GetFocusPointNameIteration(Document doc)
        {
            int iteration = 0;

            var fps = FocusPoint.GetFocusPointsFromDocument(doc);

            foreach (var fp in fps)
            {
                if (GetFocusPointNameText(fp.Name) == ProjectSettings.Instance.FocusPointName)
                    iteration = Math.Max(iteration, GetFocusPointNameNumber(fp.Name));
            }

            return iteration;
        }

        private string GetFocusPointNameText(string fullname)
        {
            var names = fullname.Split(ProjectSettings.Instance.FocusPointNameSeparator);
            return names[0];
        }

        private int GetFocusPointNameNumber(string fullname)
        {
            var names = fullname.Split(ProjectSettings.Instance.FocusPointNameSeparator);
            // Only the second segment is read: "FP" or "FP-A" gives 0, and "FP-1-2" gives 1.
            if (names.Length > 1 && int.TryParse(names[1], out int nameNum))
                return nameNum;

            return 0;
        }
        private bool UpdateFocusPointSchema(FocusPoint fp, Venue venue)
        {
            FocusPointSchema.AddVenueIdToFocusPoint(fp, venue);

            return true;
        }
    }
}
