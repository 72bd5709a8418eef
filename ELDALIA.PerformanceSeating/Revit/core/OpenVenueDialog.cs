using Autodesk.Revit.DB;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.MVVMToolkit.Dialogs.Data;
using PBLogger = ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// The venue counterpart of OpenPlanAreaDialog: lists the document's venues and, on OK,
    /// creates, renames and deletes them in the document. Callers provide the transaction.
    /// </summary>
    public class OpenVenueDialog
    {
        /// <summary>
        /// The venues as they were when the dialog opened. The OK handler treats listed ids missing
        /// from here as new venues, and ids here missing from the list as deleted ones.
        /// </summary>
        private ObservableCollection<Venue> _venueItems;

        public void Execute()
        {
            try
            {
                Document doc = RevitDocument.CurrentDocument;
                PBLogger.LogCommands.LogSubCommandStart(typeof(OpenVenueDialog).FullName + ".Execute");
                // Kept so the OK handler can compare the edited list with the venues as they were.
                _venueItems = RevitVenue.GetVenuesFromDocument(doc);

                ObservableCollection<ListItem> listItems = new ObservableCollection<ListItem>();
                foreach (Venue venueItem in _venueItems)
                {
                    // A venue in use (or the last one) can't be deleted.
                    listItems.Add(new ListItem(venueItem.Description, venueItem.Id, RevitVenue.IsUsed(doc, venueItem)));
                }

                ListInputViewModel listInput = new ListInputViewModel(listItems, "Edit Venue", "Venue", 0);
                // Edits are applied only from the OK handler; Cancel only logs.
                listInput.OkClicked += VenueDialogOptionOk;
                listInput.CancelClicked += VenueDialogOptionCancel;
                listInput.Show();
            }
            catch (Exception e)
            {
                PBLogger.LogCommands.LogError(typeof(OpenVenueDialog).FullName + ".Execute", e);
                Console.WriteLine(e);
                DialogOk.Show("Edit Venues Error", "Performance Seating", DialogImage.Warning);
                // Rethrown after the user is told, so the caller still sees the failure.
                throw;
            }
        }

        /// <summary>
        /// New ids create venues, changed descriptions rename them (and the seats that carry
        /// them), and venues whose id is no longer listed are deleted.
        /// </summary>
        private void VenueDialogOptionOk(object sender, EventArgs e)
        {
            Document doc = RevitDocument.CurrentDocument;
            // The seat location updater stays off while venues and seat parameters change; the
            // finally block turns it back on even if a step throws.
            SeatLocationUpdater.IsSuppressed = true;
            try
            {
                ObservableCollection<IListItem> listItems = ((ListInputViewModel)sender).ListItems;
                foreach (IListItem listItem in listItems)
                {
                    // Matched by id, not by description, so a renamed venue is not taken for a new
                    // one.
                    Venue venue = _venueItems.FirstOrDefault(x => x.Id == listItem.Id);
                    if (venue == null)
                    {
                        RevitVenue.CreateNewVenue(listItem.Description, listItem.Id, doc);
                        PBLogger.LogCommands.LogSubCommand(typeof(OpenVenueDialog).FullName + ".VenueDialogOptionOk", "Venue " + listItem.Description + " Created");
                    }
                    else if (venue.Description != listItem.Description)
                    {
                        RevitVenue.ModifyVenueInDocument(venue, listItem.Description, doc);
                        // The new description is set before the seats are updated, so they get the
                        // new name.
                        venue.Description = listItem.Description;
                        SeatFamilyElement.UpdateSeatFamilyVenueParameters(venue, doc);
                        PBLogger.LogCommands.LogSubCommand(typeof(OpenVenueDialog).FullName + ".VenueDialogOptionOk", "Venue " + listItem.Description + " Changed");
                    }
                }

                // Venues whose id the edited list no longer holds; they are all collected before
                // the first removal.
                foreach (Venue venue in _venueItems.Where(v => listItems.All(x => x.Id != v.Id)).ToList())
                {
                    RevitVenue.RemoveVenueFromDocument(venue, doc);
                    PBLogger.LogCommands.LogSubCommand(typeof(OpenVenueDialog).FullName + ".VenueDialogOptionOk", "Venue " + venue.Description + " Deleted");
                }

                // Logged under the Execute name so that it pairs with the start entry.
                PBLogger.LogCommands.LogSubCommandComplete(typeof(OpenVenueDialog).FullName + ".Execute");
            }
            finally
            {
                SeatLocationUpdater.IsSuppressed = false;
                // Refreshed in the finally block so that, even after a partial failure, the combo
                // shows what the document now holds.
                SeatLocationPageViewModel.CurrentViewModel.UpdateVenueCombo();
            }
        }

        private void VenueDialogOptionCancel(object sender, EventArgs e)
        {
            PBLogger.LogCommands.LogSubCommandCancel(typeof(OpenVenueDialog).FullName + ".Execute");
        }
    }
}
