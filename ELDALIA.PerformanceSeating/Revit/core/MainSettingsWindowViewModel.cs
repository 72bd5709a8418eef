using ELDALIA.MVVMToolkit.DialogServices;
using ELDALIA.PBRevitUtils.Helpers;
using ELDALIA.PerformanceSeating.Licensing;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using PerformanceSeating.Seating.Revit;

namespace ELDALIA.PerformanceSeating.Revit.core;

/// <summary>
/// The settings window. Its tabs hold the project settings (naming conventions, reference lines,
/// row numbering with the label preview), the user defaults and the licence. OK writes what was
/// changed into the project settings (and the defaults, if asked) and saves them in the document,
/// which gets its default venue and is tested for readiness again; OK and Cancel both close the
/// sub-controls, so the next window reads everything afresh.
/// </summary>
public class MainSettingsWindowViewModel : BaseDialogViewModel
{
    public const int LicenseTabIndex = 2;

    private static MainSettingsWindowViewModel _instance;
    private int _selectedTabIndex;

    /// <summary>
    /// Created on first access and dropped when the window closes.
    /// </summary>
    public static MainSettingsWindowViewModel Instance => _instance ??= new MainSettingsWindowViewModel();

    public NamingConventionSettingsSubControlViewModel NamingConventions { get; }
    public ProjectReferenceLineSubControlViewModel ReferenceLines { get; }
    public RowNumberSubControlViewModel RowNumbers { get; }
    public LabelSchemeLayoutSubControlViewModel LabelScheme { get; }
    public LicenseSubControlViewModel License { get; }
    public UserSettings UserDefaults => UserSettings.Instance;

    public string LicenseStatusMessage => LicenseManager.StatusMessage;

    public int SelectedTabIndex
    {
        get => _selectedTabIndex;
        set
        {
            _selectedTabIndex = value;
            OnPropertyChanged();
        }
    }

    public bool SaveAsDefaults { get; set; }

    /// <summary>
    /// True once OK has written a changed setting, or a project's first settings.
    /// </summary>
    public bool SettingsWereSaved { get; private set; }

    private MainSettingsWindowViewModel()
    {
        NamingConventions = NamingConventionSettingsSubControlViewModel.Instance;
        ReferenceLines = ProjectReferenceLineSubControlViewModel.Instance;
        RowNumbers = RowNumberSubControlViewModel.Instance;
        // The label preview reads the row and seat numbering, so it is made after both.
        _ = SeatNumberSubControlViewModel.Instance;
        LabelScheme = LabelSchemeLayoutSubControlViewModel.Instance;
        License = LicenseSubControlViewModel.Instance;
        OkClicked += (sender, e) => SaveSettings();
        CancelClicked += (sender, e) => CloseSettings();
    }

    public void NavigateToLicenseTab()
    {
        SelectedTabIndex = LicenseTabIndex;
    }

    public void OnLicenseStatusChanged()
    {
        OnPropertyChanged(nameof(LicenseStatusMessage));
    }

    private void SaveSettings()
    {
        var doc = RevitDocument.CurrentDocument;
        // Settings a project has never stored answer the defaults whatever is set: the defaults
        // are stored and read back first, so that what is set below is what the project keeps.
        SettingsWereSaved = !ProjectValidation.IsProjectSchemaValid(doc)
            && RevitProjectSettings.Instance.SaveSettingsToDocument(doc)
            && RevitProjectSettings.Instance.GetSettingsFromDocument(doc);
        if (NamingConventions.VerifySettingsChanged())
        {
            NamingConventions.UpdateSettings();
            SettingsWereSaved = true;
        }
        if (ReferenceLines.VerifySettingsChanged())
        {
            ReferenceLines.UpdateSettings();
            SettingsWereSaved = true;
        }
        if (RowNumbers.VerifySettingsChanged())
        {
            RowNumbers.UpdateSettings();
            SettingsWereSaved = true;
        }
        if (SaveAsDefaults)
        {
            NamingConventions.UpdateDefaultSettings();
            ReferenceLines.UpdateDefaultSettings();
            RowNumbers.UpdateDefaultSettings();
        }
        if (SettingsWereSaved)
        {
            RevitProjectSettings.Instance.SaveSettingsToDocument(doc);
            RevitVenue.Initialize(doc);
            CommandValidations.TestProjectReady(doc);
        }
        CloseSettings();
    }

    private void CloseSettings()
    {
        NamingConventionSettingsSubControlViewModel.CloseSettings();
        ProjectReferenceLineSubControlViewModel.CloseSettings();
        RowNumberSubControlViewModel.CloseSettings();
        LabelSchemeLayoutSubControlViewModel.CloseSettings();
        LicenseSubControlViewModel.CloseSettings();
        _instance = null;
    }
}
