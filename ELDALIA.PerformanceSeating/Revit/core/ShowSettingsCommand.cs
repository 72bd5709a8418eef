using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Shows the settings window on its first tab, in a transaction that is committed, so that what
    /// OK saved in the project lasts.
    /// </summary>
    public class ShowSettingsCommand : ToolCommand
    {
        protected override Result Run(UIDocument uiDoc)
        {
            using (Transaction trans = new Transaction(uiDoc.Document, "Settings"))
            {
                trans.Start();
                var settingsViewModel = MainSettingsWindowViewModel.Instance;
                RevitControlledApplication.GetDialogService().ShowDialog(settingsViewModel);
                if (settingsViewModel.SettingsWereSaved)
                    MainPageViewModel.Refresh(true);
                trans.Commit();
            }

            return Result.Succeeded;
        }

        public static string GetPath() => typeof(ShowSettingsCommand).FullName;
    }
}
