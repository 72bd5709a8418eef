/*
 * Lets the user edit the seating sections (plan areas) of the current Revit document in a list
 * dialog, with a venue combo box beside it. Execute reads the plan areas and seat families from
 * the document, builds one list item per valid area, wires the OK and Cancel handlers and shows
 * the dialog. The OK handler then compares the edited list with the areas read at open time, held
 * in _planAreaItems, and creates, renames or removes areas in the document to match. The
 * sub-command start logged in Execute is closed by either the complete log on OK or the cancel
 * log.
 */
using Autodesk.Revit.DB;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.MVVMToolkit.Dialogs.Data;
using PBLogger = ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    public class OpenPlanAreaDialog
    {
        /// <summary>
        /// Filled by Execute with the document's plan areas when the dialog opens, and read by the
        /// OK handler as the baseline that decides whether each returned item is new, renamed or
        /// deleted.
        /// </summary>
        private ObservableCollection<PlanArea> _planAreaItems;

        public void Execute()
        {
            try
            {
                Document doc = RevitDocument.CurrentDocument;

                
                PBLogger.LogCommands.LogSubCommandStart(typeof(OpenPlanAreaDialog).FullName + ".Execute");
                _planAreaItems = RevitPlanArea.GetPlanAreasFromDocument(doc);

                ObservableCollection<Venue> venueItems = SeatLocationPageViewModel.CurrentViewModel.VenueItems;
                ObservableCollection<ListItem> listItems = new ObservableCollection<ListItem>();

                string title = "Edit Seating Section";
                string message = "Seat Section";

                IList<SeatFamilyElement> seatFamilyElements = SeatFamilyElement.GetSeatFamilyElementsFromDocument(doc);
                foreach (PlanArea planAreaItem in _planAreaItems)
                {
                    // Stays false when the document has no seat family elements, so IsUsed is only
                    // queried when there are seats that could refer to the area.
                    bool isUsed = false;
                    if (seatFamilyElements != null && seatFamilyElements.Count != 0)
                    {
                        isUsed = RevitPlanArea.IsUsed(doc, planAreaItem, seatFamilyElements);
                    }

                    // Areas that fail IsValidPlanArea get no list item, so the user can neither
                    // see nor edit them.
                    if (planAreaItem.IsValidPlanArea())
                    {
                        ListItem planAreaListItem = new ListItem(planAreaItem.Description, planAreaItem.Id, isUsed);
                        // A fresh venue item is made for each area. Only its Id matters later,
                        // because the OK handler uses Parent.Id to look the venue up in
                        // VenueItems.
                        ListItem venueListItem = new ListItem(planAreaItem.Venue.Description, planAreaItem.Venue.Id, false);

                        planAreaListItem.Parent = venueListItem;

                        listItems.Add(planAreaListItem);
                    }
                }

                ListInputViewModel listInput = new ListInputViewModel(listItems, title, message, 0);   //In R2024 specifying an initial selectedIndex would mean an item couldn't be selected
                listInput.OkClicked += PlanAreaDialogOptionOk;
                listInput.CancelClicked += PlanAreaDialogOptionCancel;
                listInput.ComboEnabled = true;
                
                listInput.ComboMessage = "Venue";

                ObservableCollection<ListItem> comboBoxItems = new ObservableCollection<ListItem>();
                
                foreach (Venue venueItem in venueItems)
                {
                    
                    comboBoxItems.Add(new ListItem(venueItem.Description, venueItem.Id, false));
                }

                listInput.ComboboxItems = comboBoxItems;
                Venue selectedVenue = SeatLocationPageViewModel.CurrentViewModel.SelectedVenue;
                // The combo entry is matched to the page's selected venue by Description, not Id,
                // so SelectedComboboxItem is null if no venue has that description.
                listInput.SelectedComboboxItem = comboBoxItems.FirstOrDefault(x => x.Description == selectedVenue.Description);

                listInput.HelpEnabled = true;
                listInput.HelpFilePath = global::PerformanceSeating.Seating.Revit.SupportFileSettings.GetHelpFilePath(RevitControlledApplication.GetCurrentApplication().ControlledApplication);
                listInput.HelpTopic = "Welcome.htm";

                listInput.Show();
            }
            catch (Exception e)
            {
                PBLogger.LogCommands.LogError(typeof(OpenPlanAreaDialog).FullName + ".Execute", e);
                Console.WriteLine(e);
                DialogOk.Show("Edit Seating Sections Error", "Performance Seating", DialogImage.Warning);
                // The error is logged and reported to the user, then rethrown so the caller still
                // sees the failure.
                throw;
            }
        }

        private void PlanAreaDialogOptionOk(object sender, EventArgs e)
        {
            // Seat location updates are held off while areas and seat parameters are rewritten.
            // The finally block turns them back on and refreshes the page's plan area combo, even
            // when an edit throws.
            SeatLocationUpdater.IsSuppressed = true;

            try
            {
                Venue venue = SeatLocationPageViewModel.CurrentViewModel.SelectedVenue;
                
                
                ObservableCollection<IListItem> listItems = (sender as ListInputViewModel).ListItems;



                // Example: at open, areas 1 and 2 are listed. The user renames 1, deletes 2 and
                // adds 3. Then 3 is created, 1 is renamed, and 2 is removed by the second pass.
                foreach (IListItem listItem in listItems)
                {
                    // An Id missing from the baseline marks an item added in the dialog.
                    if (!_planAreaItems.Any(x => x.Id == listItem.Id))
                    {
                        // Parent holds the venue chosen for the item. Its Id picks the venue from
                        // the current venue list. If no venue has that Id, parentVenue is null.
                        Venue parentVenue = SeatLocationPageViewModel.CurrentViewModel.VenueItems.FirstOrDefault(x => x.Id == listItem.Parent.Id);
                        RevitPlanArea.CreateNewPlanArea(listItem.Description, listItem.Id,parentVenue, RevitDocument.CurrentDocument);
                        _planAreaItems.Add(new PlanArea(listItem.Id, listItem.Description, parentVenue));
                        PBLogger.LogCommands.LogSubCommand(typeof(OpenPlanAreaDialog).FullName + ".PlanAreaDialogOptionOk", "Plan Area " + listItem.Description + " Created");
                    }
                    else // modify the planArea
                    {
                        PlanArea modifyPlanArea = _planAreaItems.FirstOrDefault(p => p.Id == listItem.Id);

                        // Only the description is compared. An area whose text is unchanged causes
                        // no document writes or log entry.
                        if (modifyPlanArea.Description != listItem.Description)
                        {
                            modifyPlanArea.Description = listItem.Description;
                            // The rename is pushed to the area itself, then to the row references
                            // and seat family parameters that carry the area, so all three stay
                            // consistent.
                            RevitPlanArea.ModifyPlanAreaInDocument(modifyPlanArea, listItem.Description, RevitDocument.CurrentDocument);
                            RowReference.UpdateRowReferencesPlanArea(modifyPlanArea, RevitDocument.CurrentDocument);
                            SeatFamilyElement.UpdateSeatFamilyPlanAreaParameters(modifyPlanArea, RevitDocument.CurrentDocument);

                            modifyPlanArea.Description = listItem.Description;

                            PBLogger.LogCommands.LogSubCommand(typeof(OpenPlanAreaDialog).FullName + ".PlanAreaDialogOptionOk", "Plan Area " + listItem.Description + " Changed");
                        }
                    }
                }

                // Deletions are gathered in a first pass and applied in a second one, so the
                // document calls do not run while _planAreaItems is being enumerated.
                ObservableCollection<PlanArea> removePlanAreas = new ObservableCollection<PlanArea>();
                foreach (PlanArea planAreaItem in _planAreaItems)
                {
                    // New areas were added to _planAreaItems above, so they find their entry and stay;
                    // areas that are not valid were never listed, so they stay too.
                    if (planAreaItem.IsValidPlanArea() && listItems.Any(x => x.Id == planAreaItem.Id) == false)
                    {
                        removePlanAreas.Add(planAreaItem);
                    }
                    
                }
                foreach (PlanArea removePlanArea in removePlanAreas)
                {
                    RevitPlanArea.RemovePlanAreaFromDocument(removePlanArea, RevitDocument.CurrentDocument);

                    PBLogger.LogCommands.LogSubCommand(typeof(OpenPlanAreaDialog).FullName + ".PlanAreaDialogOptionOk", "Plan Area " + removePlanArea.Description + " Deleted");
                }

                // Uses the Execute name so this entry pairs with the start logged when the dialog
                // opened.
                PBLogger.LogCommands.LogSubCommandComplete(typeof(OpenPlanAreaDialog).FullName + ".Execute");
            }
            catch (Exception ex)
            {
                PBLogger.LogCommands.LogError(ex);
                Console.WriteLine(ex);
                throw;
            }
            finally
            {
                SeatLocationUpdater.IsSuppressed = false;
                
                SeatLocationPageViewModel.CurrentViewModel.UpdatePlanAreaCombo();
            }
        }

        private void PlanAreaDialogOptionCancel(object sender, EventArgs e)
        {
            // Nothing in the document changes on cancel. Only the open sub-command is closed in
            // the log.
            PBLogger.LogCommands.LogSubCommandCancel(typeof(OpenPlanAreaDialog).FullName + ".Execute");
        }
    }
}
