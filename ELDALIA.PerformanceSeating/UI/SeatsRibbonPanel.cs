/*
 * Creates the Seats panel on the given tab with three push buttons, Place Seats, Update Row and
 * Replace Seats, and returns the panel. Each button names its command by path and uses
 * AvailabilitySeatCommand as its availability class. Because all three share that class, they are
 * enabled or disabled by the same rule.
 */
using Autodesk.Revit.UI;
using ELDALIA.PerformanceSeating.Revit.core;

namespace ELDALIA.PerformanceSeating.UI;

/// <summary>
/// Seats ribbon panel: the seat placement, the row update and the seat replacement.
/// </summary>
internal class SeatsRibbonPanel
{
    internal SeatsRibbonPanel() { }

    internal RibbonPanel Create(UIControlledApplication uiApp, string tabName, string helpFilePath)
    {
        var panel = uiApp.CreateRibbonPanel(tabName, "Seats");
        RevitPushButton.Create(new RevitPushButtonData
        {
            Label = "Place\nSeats",
            Panel = panel,
            Tooltip = "Place seats along the selected row references",
            CommandNamespacePath = PlaceSeatsCommand.GetPath(),
            LongDescription = "Places seats of the checked types along the selected row references within a single transaction.",
            AvailabilityClassName = AvailabilitySeatCommand.GetPath()
        });
        // Buttons appear left to right in the order they are created, so reordering these calls
        // moves the buttons on the panel.
        RevitPushButton.Create(new RevitPushButtonData
        {
            Label = "Update\nRow",
            Panel = panel,
            Tooltip = "Update the selected row",
            CommandNamespacePath = UpdateRowCommand.GetPath(),
            LongDescription = "Updates the selected row within a single transaction.",
            AvailabilityClassName = AvailabilitySeatCommand.GetPath()
        });
        RevitPushButton.Create(new RevitPushButtonData
        {
            Label = "Replace\nSeats",
            Panel = panel,
            Tooltip = "Replace the selected seats with another seat type",
            CommandNamespacePath = ReplaceSeatsCommand.GetPath(),
            LongDescription = "Replaces the selected seats, and refits their rows, within a single transaction.",
            AvailabilityClassName = AvailabilitySeatCommand.GetPath()
        });
        return panel;
    }
}
