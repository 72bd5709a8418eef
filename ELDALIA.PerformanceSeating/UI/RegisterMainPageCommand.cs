/*
 * Registers the plugin's main dockable pane with Revit and then installs the event handler that
 * wrapped commands use. The Revit entry point forwards to an overload that takes only the
 * UIApplication. That overload creates a MainPage, builds the pane id from the shared main-pane
 * identifier, registers the page as the pane's content and finally sets a fresh
 * RevitWpfEventHandler on ProjectEventWrapper. Log entries mark the start, each step and the end.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ELDALIA.PBUtils;
using PBLogger = ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Revit.core;

// ReSharper disable once CheckNamespace

namespace ELDALIA.PerformanceSeating.UI;

/// <summary>
/// Register Main Page
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class RegisterMainPageCommand : IExternalCommand
{
    /// <summary>
    /// Main entry point external command interface Execute
    /// </summary>
    public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
    {
        // Only the application is used; message and elements are ignored, so this always returns
        // what the UIApplication overload returns.
        return Execute(commandData.Application);
    }

    public Result Execute(UIApplication uiApp)
    {
        PBLogger.LogCommands.LogSubCommand(typeof(RegisterMainPageCommand) + ".Execute",
            "Dockable Pane Registration Start");
        var dockablePaneName = "Performance Seating";
        var dockablePaneProviderData = new DockablePaneProviderData();
        var mainPage = new MainPage();
        PBLogger.LogCommands.LogVerbose(typeof(RegisterMainPageCommand) + ".Execute",
            "Main Page Created");
        dockablePaneProviderData.FrameworkElement = mainPage;
        // The id comes from DockablePaneIdentifier.GetMainPaneIdentifier, so any code that later
        // looks up this pane must build its id from the same identifier.
        DockablePaneId dockablePane = new(DockablePaneIdentifier.GetMainPaneIdentifier());
        PBLogger.LogCommands.LogVerbose(typeof(RegisterMainPageCommand) + ".Execute",
            $"Dockable Pane Created: {dockablePane}");
        // mainPage is passed as the provider, so Revit asks MainPage itself to set up the pane's
        // content.
        uiApp.RegisterDockablePane(dockablePane, dockablePaneName, mainPage);
        PBLogger.LogCommands.LogVerbose(typeof(RegisterMainPageCommand) + ".Execute",
            "Dockable Pane Registered");
        
        // Runs only after the pane registration returns; an exception thrown above skips the
        // handler setup.
        RegisterWrappedCommands();
        PBLogger.LogCommands.LogSubCommand(typeof(RegisterMainPageCommand) + ".Execute",
            "Dockable Pane Registration Complete");
        return Result.Succeeded;
    }

    /// <summary>
    /// Register event handler for wrapped commands
    /// </summary>
    private void RegisterWrappedCommands()
    {
        // Each call hands ProjectEventWrapper a newly created handler instance.
        ProjectEventWrapper.SetEventHandler(new RevitWpfEventHandler());
        PBLogger.LogCommands.LogVerbose(typeof(RegisterMainPageCommand) + ".RegisterWrappedCommands",
            "Wrapped Commands Event Handler Registered");
    }
}
