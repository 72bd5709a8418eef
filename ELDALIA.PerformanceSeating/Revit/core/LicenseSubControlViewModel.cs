/*
 * Backs the license panel of the settings window. It shows the license status, stored key and
 * renewal date, decides which license buttons are visible, and runs the activate, deactivate,
 * extend trial, purchase and manage actions. A single shared instance reads its state from
 * LicenseManager and RevitSystemSettings in PopulateProperties, which runs at construction, after
 * each activate or deactivate, and through Refresh. Activate and deactivate also tell
 * MainSettingsWindowViewModel that the license status changed; the other three actions only open a
 * web page. CloseSettings discards the instance so the next access reloads everything.
 */
using System.Diagnostics;
using System.Windows.Input;

using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.MVVMToolkit.DialogServices;
using ELDALIA.PerformanceSeating.Licensing;
using ELDALIA.PerformanceSeating.Seating.Revit;

namespace ELDALIA.PerformanceSeating.Revit.core;

public class LicenseSubControlViewModel : BaseDialogViewModel
{
    #region Properties

    #region Singleton

    /// <summary>
    /// Created lazily by Instance and reset to null by CloseSettings.
    /// </summary>
    private static LicenseSubControlViewModel _instance;

    public static LicenseSubControlViewModel Instance
    {
        get
        {
            if (_instance == null) {
                _instance = new LicenseSubControlViewModel();
            }
            return _instance;
        }
    }

    #endregion Singleton

    #region LicenseStatus

    private string _licenseStatusMessage;

    public string LicenseStatusMessage
    {
        get { return _licenseStatusMessage; }
        set
        {
            _licenseStatusMessage = value;
            OnPropertyChanged(nameof(LicenseStatusMessage));
        }
    }

    private string _expirationMessage;

    public string ExpirationMessage
    {
        get { return _expirationMessage; }
        set
        {
            _expirationMessage = value;
            OnPropertyChanged(nameof(ExpirationMessage));
        }
    }

    private bool _expirationVisible;

    public bool ExpirationVisible
    {
        get { return _expirationVisible; }
        set
        {
            _expirationVisible = value;
            OnPropertyChanged(nameof(ExpirationVisible));
        }
    }

    #endregion LicenseStatus

    #region LicenseKey

    private string _licenseKeyText;

    public string LicenseKeyText
    {
        get { return _licenseKeyText; }
        set
        {
            _licenseKeyText = value;
            OnPropertyChanged(nameof(LicenseKeyText));
        }
    }

    /// <summary>
    /// Set by UpdateButtonVisibility; it is true whenever RevitSystemSettings holds a non-blank
    /// instance id.
    /// </summary>
    private bool _licenseKeyReadOnly;

    public bool LicenseKeyReadOnly
    {
        get { return _licenseKeyReadOnly; }
        set
        {
            _licenseKeyReadOnly = value;
            OnPropertyChanged(nameof(LicenseKeyReadOnly));
        }
    }

    #endregion LicenseKey

    #region Button Visibility

    private bool _activateVisible;

    public bool ActivateVisible
    {
        get { return _activateVisible; }
        set
        {
            _activateVisible = value;
            OnPropertyChanged(nameof(ActivateVisible));
        }
    }

    private bool _deactivateVisible;

    public bool DeactivateVisible
    {
        get { return _deactivateVisible; }
        set
        {
            _deactivateVisible = value;
            OnPropertyChanged(nameof(DeactivateVisible));
        }
    }

    private bool _extendTrialVisible;

    public bool ExtendTrialVisible
    {
        get { return _extendTrialVisible; }
        set
        {
            _extendTrialVisible = value;
            OnPropertyChanged(nameof(ExtendTrialVisible));
        }
    }

    private bool _purchaseVisible;

    public bool PurchaseVisible
    {
        get { return _purchaseVisible; }
        set
        {
            _purchaseVisible = value;
            OnPropertyChanged(nameof(PurchaseVisible));
        }
    }

    private bool _manageLicenseVisible;

    public bool ManageLicenseVisible
    {
        get { return _manageLicenseVisible; }
        set
        {
            _manageLicenseVisible = value;
            OnPropertyChanged(nameof(ManageLicenseVisible));
        }
    }

    #endregion Button Visibility

    #region Commands

    /// <summary>
    /// The commands are assigned once in the constructor. Their setters raise no change
    /// notification, so a command replaced later would not reach a view already bound to the old
    /// one.
    /// </summary>
    private ICommand _activateCommand;

    public ICommand ActivateCommand
    {
        get { return _activateCommand; }
        set { _activateCommand = value; }
    }

    private ICommand _deactivateCommand;

    public ICommand DeactivateCommand
    {
        get { return _deactivateCommand; }
        set { _deactivateCommand = value; }
    }

    private ICommand _extendTrialCommand;

    public ICommand ExtendTrialCommand
    {
        get { return _extendTrialCommand; }
        set { _extendTrialCommand = value; }
    }

    private ICommand _purchaseCommand;

    public ICommand PurchaseCommand
    {
        get { return _purchaseCommand; }
        set { _purchaseCommand = value; }
    }

    private ICommand _manageLicenseCommand;

    public ICommand ManageLicenseCommand
    {
        get { return _manageLicenseCommand; }
        set { _manageLicenseCommand = value; }
    }

    #endregion Commands

    #endregion

    #region Constructor

    private LicenseSubControlViewModel()
    {
        _activateCommand = new RelayCommand(OnActivateClicked);
        _deactivateCommand = new RelayCommand(OnDeactivateClicked);
        _extendTrialCommand = new RelayCommand(OnExtendTrialClicked);
        _purchaseCommand = new RelayCommand(OnPurchaseClicked);
        _manageLicenseCommand = new RelayCommand(OnManageLicenseClicked);

        PopulateProperties();
    }

    /// <summary>
    /// Reloads every displayed value from LicenseManager and RevitSystemSettings. LicenseKeyText is
    /// overwritten with the stored key, so any text typed but not stored is replaced.
    /// </summary>
    private void PopulateProperties()
    {
        LicenseStatusMessage = LicenseManager.StatusMessage;
        LicenseKeyText = RevitSystemSettings.LicenseKey;
        UpdateButtonVisibility();
        UpdateExpirationMessage();
    }

    /// <summary>
    /// A non-blank instance id is treated as the activated state: the key becomes read-only, and
    /// Deactivate and Manage License show instead of Activate. Extend Trial shows only for a trial
    /// without an instance id, and Purchase shows for a trial with one or for an expired license.
    /// Example: Expired with no instance id shows Activate and Purchase.
    /// </summary>
    private void UpdateButtonVisibility()
    {
        bool hasInstanceId = !string.IsNullOrWhiteSpace(RevitSystemSettings.InstanceId);
        LicenseStatus status = LicenseManager.Status;

        bool showExtendTrial = status == LicenseStatus.Trial && !hasInstanceId;
        bool showPurchase = (status == LicenseStatus.Trial && hasInstanceId) ||
                            status == LicenseStatus.Expired;

        LicenseKeyReadOnly = hasInstanceId;
        ActivateVisible = !hasInstanceId;
        DeactivateVisible = hasInstanceId;
        ExtendTrialVisible = showExtendTrial;
        PurchaseVisible = showPurchase;
        ManageLicenseVisible = hasInstanceId;
    }

    private void UpdateExpirationMessage()
    {
        // The renewal line appears only for a Licensed status with a known date, since
        // ExpirationDate is nullable. The date is formatted as the full month name, the day and
        // the four-digit year in the current culture.
        if (LicenseManager.Status == LicenseStatus.Licensed && LicenseManager.ExpirationDate != null) {
            ExpirationMessage = $"Renewal Date: {LicenseManager.ExpirationDate.Value:MMMM d, yyyy}";
            ExpirationVisible = true;
        }
        else {
            // Clearing the text as well as hiding it keeps an old date from reappearing after a
            // later status change.
            ExpirationMessage = string.Empty;
            ExpirationVisible = false;
        }
    }

    #endregion Constructor

    #region Events

    private void OnActivateClicked(object parameter)
    {
        // A blank or whitespace-only key stops here without calling LicenseManager.
        if (string.IsNullOrWhiteSpace(LicenseKeyText)) {
            DialogOk.Show("Please enter a valid license key.", "License", DialogImage.Warning);
            return;
        }

        // ActivateLicense returns null on success and an error message on failure, and that
        // message is shown as it is.
        string error = LicenseManager.ActivateLicense(LicenseKeyText);
        if (error == null) {
            DialogOk.Show("License activated successfully!", "License", DialogImage.Checkmark);
        }
        else {
            DialogOk.Show(error, "License", DialogImage.Stop);
        }

        // Runs after success and failure alike, so the buttons and status match LicenseManager's
        // state whichever outcome occurred, and the main window is told to update as well.
        PopulateProperties();
        MainSettingsWindowViewModel.Instance.OnLicenseStatusChanged();
    }

    private void OnDeactivateClicked(object parameter)
    {
        string message = "Are you sure you want to deactivate your license on this machine?\n\n" +
                         "This will release your license seat so it can be used on another machine.";
        DialogResult result = DialogOkCancel.Show(message, "Deactivate License", DialogImage.Question);
        // Any answer other than OK leaves the license untouched.
        if (result != DialogResult.OK) {
            return;
        }

        string error = LicenseManager.DeactivateLicense();
        if (error == null) {
            DialogOk.Show("License deactivated successfully.\nYour license seat has been released.", "License",
                DialogImage.Checkmark);
        }
        else {
            DialogOk.Show(error, "License", DialogImage.Stop);
        }

        PopulateProperties();
        MainSettingsWindowViewModel.Instance.OnLicenseStatusChanged();
    }

    private void OnExtendTrialClicked(object parameter)
    {
        // Any exception, whether from building the URL or from starting the browser, ends in the
        // same message.
        try
        {
            // Both null arguments are passed straight to LicenseManager. UseShellExecute lets the
            // shell open the URL in the default browser instead of trying to start it as a
            // program.
            string url = LicenseManager.GetTrialCheckoutUrl(null, null);
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
        catch
        {
            DialogOk.Show("Unable to open the registration page. Please check your internet connection.", "Error", DialogImage.Stop);
        }
    }

    private void OnPurchaseClicked(object parameter)
    {
        try
        {
            string url = LicenseManager.GetPurchaseUrl();
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
        catch
        {
            DialogOk.Show("Unable to open the purchase page. Please check your internet connection.", "Error", DialogImage.Stop);
        }
    }

    private void OnManageLicenseClicked(object parameter)
    {
        try
        {
            Process.Start(new ProcessStartInfo(LicenseManager.ManageLicenseUrl) { UseShellExecute = true });
        }
        catch
        {
            DialogOk.Show("Unable to open the license management page. Please check your internet connection.", "Error", DialogImage.Stop);
        }
    }

    /// <summary>
    /// Goes through Instance, so it creates and loads a new shared instance if CloseSettings has
    /// dropped the old one.
    /// </summary>
    internal static void Refresh()
    {
        Instance.PopulateProperties();
    }

    /// <summary>
    /// Drops the shared instance; the next access constructs a new one and reloads the license
    /// state.
    /// </summary>
    internal static void CloseSettings()
    {
        _instance = null;
    }

    #endregion Events
}
