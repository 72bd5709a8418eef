using Autodesk.Revit.ApplicationServices;
using ELDALIA.PerformanceSeating.Seating.Revit;
using ELDALIA.PerformanceSeating.Seating.Settings.Json;

namespace PerformanceSeating.Seating.Revit;

/// <summary>
/// Where the add-in's log and help files are.
/// </summary>
public static class SupportFileSettings
{
    /// <summary>
    /// The log sits beside settings.json, in the user's application-data folder.
    /// </summary>
    public static string GetLogFilePath()
    {
        return Path.Combine(JsonSettingsManager.SettingsDirectory, ApplicationSettings.LogFileName);
    }

    /// <summary>
    /// The help file in the first add-in folder that holds it, or an empty string when none does.
    /// </summary>
    public static string GetHelpFilePath(ControlledApplication app)
    {
        string folder = FileUtilities.GetFileLocationFromAddin(app, ApplicationSettings.HelpFileName);
        return folder == string.Empty ? string.Empty : Path.Combine(folder, ApplicationSettings.HelpFileName);
    }
}
