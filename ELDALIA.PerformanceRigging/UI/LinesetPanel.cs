/*
 * Builds the Linesets ribbon panel inside an existing tab and fills it with the lineset command
 * buttons. Create makes the panel and its URL-based contextual help, then AddControls adds each
 * button in the order it should appear: updater toggle, reference selection, duplication, a
 * stacked column of pin, unpin and renumber, then the two sync commands. Each button ties a
 * command class and an availability class together by their full type names, and the updater
 * button is also stored on the shared RevitRibbonViewModel instance.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.PerformanceRigging.Core;
using ELDALIA.PerformanceRigging.Resources.Images;
using ELDALIA.PBUtils;

namespace ELDALIA.PerformanceRigging.UI
{
    /// <summary>
    /// Represents the linesets panel
    /// </summary>
    class LinesetPanel
    {
        #region ======== Constructors ==========

        /// <summary>
        /// Constructor
        /// </summary>
        internal LinesetPanel()
        {

        }

        #endregion

        #region ======== Methods ==========

        /// <summary>
        /// Created a linesets panel
        /// </summary>
        /// <param name="uiApp">Revit UI conrtrolled application</param>
        /// <param name="tabName">Name of the ribbon tab</param>
        /// <param name="helpFilePath">Path to the help file</param>
        internal RibbonPanel Create(UIControlledApplication uiApp, string tabName, string helpFilePath)
        {

            // tabName must name a tab that already exists, or Revit's CreateRibbonPanel fails; the
            // one help data object built below is shared by every button on this panel.
            string titleLinesets = "Linesets";           

            // contextual help
            RevitContextualHelpData helpLinesets = new RevitContextualHelpData(helpFilePath, ContextualHelpType.Url);

            // create the panel
            RibbonPanel linesetsPanel = uiApp.CreateRibbonPanel(tabName, titleLinesets);

            // add controls
            AddControls(linesetsPanel, helpLinesets);

            return linesetsPanel;
        }

        /// <summary>
        /// Create the buttons on the linesets panel
        /// </summary>
        /// <param name="panel">The panel to add the buttons</param>
        /// <param name="contextualHelp">help</param>
        private void AddControls(RibbonPanel panel, RevitContextualHelpData contextualHelp)
        {

            // ----- Enable/Diasble Lineset Updater ---------
            string longDesc = "Enables the Lineset Updater, which will automatically update linesets when " +
                "they are moved or modified.";

            // Command and availability classes are located by full type name strings, so each
            // class's GetPath supplies them instead of literals. AvailabilityLs enables this
            // button only when the active document holds at least one lineset with dynamic
            // scheduling on that is not a legacy lineset, and any exception while checking leaves
            // it disabled.
            RevitPushButtonData btnData = new RevitPushButtonData("Enable_Lineset_Updater")
            {
                Label = "Enable\nLineset Updater",
                Panel = panel,
                ContextualHelpData = contextualHelp,
                Tooltip = "Enables the Lineset Updater.",
                CommandNamespacePath = CmdToggleLinesetUpdaterButton.GetPath(),
                IconImageName = ImageNames.AutoUpdateLinesetOnIcon,
                SmallIconImageName = ImageNames.AutoUpdateLinesetOnIconSmall,
                LongDescription =longDesc,
                AvailabilityClassName = AvailabilityLs.GetPath()
            };
            // The result is kept because the view model below needs a handle on this exact button.
            PushButton plsUpdater = RevitPushButton.Create(btnData);

            // Set the reference of this button in the view model - allows toggling by the Add-in Startup class
            RevitRibbonViewModel.Instance.LinesetUpdaterPushButton = plsUpdater;

            // --------------Lineset Placement-------------------

            longDesc = "The selected reference plane will be used as a distance reference for " +
                "duplication placement, and scheduling of linesets.  On stages, this reference plane " +
                "is typically located at the stage plaster line.  However, any reference may be used.  \n\n" +
                "A reference plane will remain in memory until either a new one is chosen, or Revit is closed.  ";

            // Shares the AvailabilityLs check, so a reference cannot be selected until a
            // qualifying lineset exists.
            RevitPushButtonData btnDataPlaceRef = new RevitPushButtonData("Select_ReferencePlane")
            {
                Label = "Select\nReference",
                Panel = panel,
                ContextualHelpData = contextualHelp,
                Tooltip = "Select the reference plane to base lineset placement.",
                CommandNamespacePath = CmdSelectLocator.GetPath(),
                IconImageName = ImageNames.SelectReferenceIcon,
                SmallIconImageName = ImageNames.SelectReferenceIconSmall,
                LongDescription = longDesc,
                AvailabilityClassName = AvailabilityLs.GetPath()
            };
            PushButton plsRef = RevitPushButton.Create(btnDataPlaceRef);


            // ------------Duplicate Linesets--------
            longDesc = "Linesets are duplicated based on the location of the selected lineset.  Be aware" +
                " that this means it is possible to duplicate linesets over top of others if a lineset is" +
                " selected in the middle of a group.  ";

            // CmdDuplicateLinesets copies the selected lineset quantity times, placing copy i at
            // the base distance plus spacing times i and numbering it base number plus i; with
            // distance 10, spacing 2 and quantity 3 the copies sit at 12, 14 and 16, numbered n+1
            // to n+3. It stops with a dialog when no locator is associated with the chosen
            // lineset.
            RevitPushButtonData btnDataDuplicate = new RevitPushButtonData("Duplicate_Lineset")
            {
                Label = "Duplicate\nLineset",
                Panel = panel,
                ContextualHelpData = contextualHelp,
                Tooltip = "Duplicate Linesets on Specified Centers",
                CommandNamespacePath = CmdDuplicateLinesets.GetPath(),
                IconImageName = ImageNames.DuplicateLinesetIcon,
                SmallIconImageName = ImageNames.DuplicateLinesetIconSmall,
                LongDescription = longDesc,
                AvailabilityClassName = AvailabilityLs.GetPath()
            };
            RevitPushButton.Create(btnDataDuplicate);
            
            // ---------- Pin Linesets-----------
            longDesc = "All linesets are pinned, regardless of venue.  The intent is to " +
                "avoid inadvertantly moving them as they are being created.";
            // Pin, Unpin and Renumber use AvailabilityProj instead, so they are enabled in any
            // non-family document even when no qualifying lineset exists.
            RevitPushButtonData btnDataPin = new RevitPushButtonData("Pin_Linesets")
            {
                Label = "Pin\nLinesets",
                Panel = panel,
                ContextualHelpData = contextualHelp,
                Tooltip = "Pin all linesets in the model.",
                CommandNamespacePath = CmdPinLinesets.GetPath(),
                IconImageName = ImageNames.PinLinesetIcon,
                SmallIconImageName = ImageNames.PinLinesetIconSmall,
                LongDescription = longDesc,
                AvailabilityClassName = AvailabilityProj.GetPath()
            };

            // Built like the pin button but handed to the stack below rather than to
            // RevitPushButton.Create.
            RevitPushButtonData btnDataUnPin = new RevitPushButtonData("UnPin_Linesets")
            {
                Label = "UnPin\nLinesets",
                Panel = panel,
                ContextualHelpData = contextualHelp,
                Tooltip = "UnPin all linesets in the model.",
                CommandNamespacePath = CmdUnpinLinesets.GetPath(),
                IconImageName = ImageNames.UnpinLinesetIcon,
                SmallIconImageName = ImageNames.UnpinLinesetIconSmall,
                AvailabilityClassName = AvailabilityProj.GetPath()
            };


            // -------Renumber Linesets----------
            longDesc = "Linesets are renumbered based on their distance from the reference plane." +
                "  All linesets will be renumbered regardless of venue.";
            RevitPushButtonData btnDataRenumber = new RevitPushButtonData("Renumber_Linesets")
            {
                Label = "Renumber",
                Panel = panel,
                ContextualHelpData = contextualHelp,
                Tooltip = "Renumbers all linesets in the model.",
                CommandNamespacePath = CmdRenumberLinesets.GetPath(),
                IconImageName = ImageNames.NumberLinesetIcon,
                SmallIconImageName = ImageNames.NumberLinesetIconSmall,
                LongDescription = longDesc,
                AvailabilityClassName = AvailabilityProj.GetPath()
            };

            // The three data objects become ribbon item data through their own Create method and
            // are stacked in one column; Revit's AddStackedItems takes two or three items, so a
            // fourth button would need a separate call.
            var btnStackPinRenumber = panel.AddStackedItems(
               btnDataPin.Create(),
               btnDataUnPin.Create(),
               btnDataRenumber.Create()
               );



            // -------Sync Lineset Schedule ----------
            longDesc = "This command will synchronize the lineset distance parameter to match the " +
                "actual location of the lineset from the associated reference plane.  " +
                "Use this command if you find that the schedule has become out of sync with the locations.";
            // Sync Schedule and Update Locations, per their descriptions, work in opposite
            // directions between a lineset's Distance parameter and its position; both are gated
            // by AvailabilityLs.
            RevitPushButtonData btnDataSyncLineset = new RevitPushButtonData("Update_Lineset_Schedule")
            {
                Label = "Sync\nSchedule",
                Panel = panel,
                ContextualHelpData = contextualHelp,
                Tooltip = "Updates the lineset schedule distance parameters to match" +
                " the distances from the reference plane.",
                CommandNamespacePath = CmdSynchLsSchedule.GetPath(),
                IconImageName = ImageNames.UpdateLsScheduleIcon,
                SmallIconImageName = ImageNames.UpdateLsScheduleIconSmall,
                LongDescription = longDesc,
                AvailabilityClassName = AvailabilityLs.GetPath()
            };
            RevitPushButton.Create(btnDataSyncLineset);

            // -------Sync Lineset Locations ----------
            longDesc = "This command will change the locations of all lineset objects that " +
                "have dynamic scheduling enabled to match the distance noted in their Distance " +
                "parameter relative to the selected reference plane.  " +
                "One use of this command is to update the lineset locations if a reference plane " +
                "has been moved.";

            RevitPushButtonData btnDataUpdateLoc = new RevitPushButtonData("Update_Lineset_Location")
            {
                Label = "Update\nLocations",
                Panel = panel,
                ContextualHelpData = contextualHelp,
                Tooltip = "Relocates the lineset objects to the distance in their distance " +
                "parameter relative to the selected reference plane.",
                CommandNamespacePath = CmdSyncLsLocation.GetPath(),
                IconImageName = ImageNames.UpdateLsLocationIcon,
                SmallIconImageName = ImageNames.UpdateLsLocationIconSmall,
                LongDescription = longDesc,
                AvailabilityClassName = AvailabilityLs.GetPath()
            };
            // Last button on the panel; buttons appear left to right in the order of these calls,
            // so adding a new one after this line places it after Update Locations.
            RevitPushButton.Create(btnDataUpdateLoc);
            
        }


        #endregion




    }
}
