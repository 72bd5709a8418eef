using System.Reflection;
using Autodesk.Revit.UI;
using ELDALIA.MVVMToolkit.DialogServices;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// The Revit session the add-in runs in, as the add-in's start hands it over, the add-in's
    /// version and the service that shows the add-in's dialogs.
    /// </summary>
    public static class RevitControlledApplication
    {
        private static readonly DialogService DialogService = new DialogService();
        private static UIControlledApplication _application;
        private static string _addinVersion;

        public static void SetCurrentApplication(UIControlledApplication application)
        {
            _application = application;
        }

        public static UIControlledApplication GetCurrentApplication()
        {
            return _application;
        }

        public static void SetAddinVersion(Assembly addinAssembly)
        {
            _addinVersion = addinAssembly.GetName().Version.ToString();
        }

        public static string GetAddinVersion()
        {
            return _addinVersion;
        }

        public static string GetRevitBuildVersion()
        {
            return _application.ControlledApplication.VersionBuild;
        }

        public static DialogService GetDialogService()
        {
            return DialogService;
        }
    }
}
