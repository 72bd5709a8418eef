/*
 * Keeps the plan area list and selection on the shared seat location view model, reading and
 * writing both straight through SeatLocationPageViewModel.CurrentViewModel, so this class holds no
 * state of its own. PopulatePlanAreas rebuilds the list for the selected venue and then restores
 * the earlier selection by Id, falling back to the last entry.
 */
using Autodesk.Revit.DB;
using ELDALIA.MVVMToolkit.Dialogs;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ELDALIA.PerformanceSeating.Revit;
using Autodesk.Revit.UI;
using ELDALIA.PBUtils;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;


namespace ELDALIA.PerformanceSeating.Revit.core
{
    public class PlanAreaData
    {
        public ObservableCollection<PlanArea> PlanAreaItems
        {
            get => SeatLocationPageViewModel.CurrentViewModel.PlanAreaItems;
            set => SeatLocationPageViewModel.CurrentViewModel.PlanAreaItems = value;
        }

        public PlanArea SelectedPlanArea
        {
            get => SeatLocationPageViewModel.CurrentViewModel.SelectedPlanArea;
            set => SeatLocationPageViewModel.CurrentViewModel.SelectedPlanArea = value;
        }
        public PlanAreaData()
        {
        }
        internal void PopulatePlanAreas()
        {
            // Id 0 stands for no earlier selection; it only matches a plan area whose Id is also
            // 0.
            var previousPlanAreaId = 0;
            if (SelectedPlanArea != null) previousPlanAreaId = SelectedPlanArea.Id;

            PlanAreaItems = GetPlanAreasByVenue();

            var result = PlanAreaItems.FirstOrDefault(x => x.Id == previousPlanAreaId);
            // GetPlanAreasByVenue always returns a non-empty collection, so Last() is the
            // temporary plan area for a valid venue, or the invalid placeholder otherwise.
            if (PlanAreaItems != null && result == null) SelectedPlanArea = PlanAreaItems.Last();
            else SelectedPlanArea = result;
        }
        private static ObservableCollection<PlanArea> GetPlanAreasByVenue()
        {
            var venue = SeatLocationPageViewModel.CurrentViewModel.SelectedVenue;
            var planAreasInProject = RevitPlanArea.GetPlanAreasFromDocument(RevitDocument.CurrentDocument);

            if (venue != null && venue.IsValidVenue())
            {
                var planAreaCollection = new List<PlanArea>();
                // Only plan areas of the selected venue, sorted by Description; if the document
                // yields null, the list starts empty.
                if (planAreasInProject != null)
                    planAreaCollection = planAreasInProject.Where(o => o.Venue.Id == venue.Id).OrderBy(x => x.Description).ToList();

                // Appended after sorting, so the temporary plan area always comes last.
                planAreaCollection.Add(PlanArea.CreateTemporaryPlanArea());
                return new ObservableCollection<PlanArea>(planAreaCollection);
            }
            // Without a valid venue the list holds just the invalid placeholder.
            return new ObservableCollection<PlanArea>() { PlanArea.CreateInvalidPlanArea() };
        }
    }
}
