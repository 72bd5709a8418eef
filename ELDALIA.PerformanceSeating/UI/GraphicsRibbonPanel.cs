/*
 * Adds a Graphics panel to a ribbon tab, puts a single Show Calculations button on it, and returns
 * the panel.
 */
using Autodesk.Revit.UI;
using ELDALIA.PerformanceSeating.Revit.core;

namespace ELDALIA.PerformanceSeating.UI;

/// <summary>
/// Graphics ribbon panel: the calculations display.
/// </summary>
internal class GraphicsRibbonPanel
{
    internal GraphicsRibbonPanel() { }

    internal RibbonPanel Create(UIControlledApplication uiApp, string tabName, string helpFilePath)
    {
        var panel = uiApp.CreateRibbonPanel(tabName, "Graphics");
        // The "\n" in the label splits the button text over two lines.
        RevitPushButton.Create(new RevitPushButtonData
        {
            Label = "Show\nCalculations",
            Panel = panel,
            Tooltip = "Show the calculations chosen on the ribbon",
            CommandNamespacePath = ShowCalculationsCommand.GetPath()
        });
        return panel;
    }
}
