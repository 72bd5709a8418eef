/*
 * Starts the add-in and reads back the P-Seating ribbon tab, describing each button by its label,
 * command class and availability class. It then checks the panels in order, and each panel's
 * buttons against the command classes' paths.
 */
using Autodesk.Revit.UI;
using ELDALIA.PerformanceSeating.Revit.core;
using Xunit;

namespace ELDALIA.Tests.Start
{
    public class RibbonTests
    {
        [Fact]
        public void TheStartBuildsTheSeatingTabWithItsPanelsButtonsCommandsAndAvailability()
        {
            AddInSession.Start();
            // For example "Place Seats:<command path>:<availability path>". Line breaks in labels
            // become spaces, and a button without an availability class ends in a colon.
            string Describe(PushButton button) => $"{button.ItemText.Replace("\n", " ")}:{button.ClassName}:{button.AvailabilityClassName}";
            // Split buttons are flattened into their own buttons, and any other item is cast to
            // PushButton.
            var panels = AddInSession.UiApp.GetRibbonPanels("P-Seating").ToDictionary(panel => panel.Name, panel => panel.GetItems()
                .SelectMany(item => item is SplitButton split ? split.GetItems() : new[] { (PushButton)item }).Select(Describe).ToList());

            Assert.Contains("P-Seating", AddInSession.UiApp.RibbonTabNames);
            Assert.Equal(new[] { "Seats", "Tools", "Graphics", "Settings" }, panels.Keys);
            string seat = AvailabilitySeatCommand.GetPath();
            Assert.Equal(new[] { $"Place Seats:{PlaceSeatsCommand.GetPath()}:{seat}", $"Update Row:{UpdateRowCommand.GetPath()}:{seat}", $"Replace Seats:{ReplaceSeatsCommand.GetPath()}:{seat}" }, panels["Seats"]);
            // The eight colour commands are checked by class name, each following the
            // Create{color}FocusPointCommand pattern.
            Assert.Equal(new[] { "Blue", "Cyan", "Green", "Magenta", "Orange", "Red", "Violet", "Yellow" }
                    .Select(color => $"{color} Focus Point:ELDALIA.PerformanceSeating.Revit.core.Create{color}FocusPointCommand:{seat}")
                    .Concat(new[] { $"Place Center Reference:{PlaceReferenceCenterCommand.GetPath()}:{seat}", $"Place End Reference:{PlaceReferenceEndCommand.GetPath()}:{seat}" }),
                panels["Tools"]);
            Assert.Equal(new[] { $"Show Calculations:{ShowCalculationsCommand.GetPath()}:" }, panels["Graphics"]);
            // Settings alone uses the project availability class; Help and About, like Show
            // Calculations, have none.
            Assert.Equal(new[] { $"Settings:{ShowSettingsCommand.GetPath()}:{PerformanceRigging.Core.AvailabilityProj.GetPath()}",
                $"Help:{ShowHelpCommand.GetPath()}:", $"About:{ShowAboutCommand.GetPath()}:" }, panels["Settings"]);
        }
    }
}
