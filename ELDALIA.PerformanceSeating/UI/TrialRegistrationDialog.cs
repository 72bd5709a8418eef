using System.Windows.Input;
using ELDALIA.MVVMToolkit.DialogServices;

namespace ELDALIA.PerformanceSeating.UI;

/// <summary>
/// The trial prompt. Each button sets the choice it stands for and closes the dialog; Continue,
/// or closing it any other way, leaves every choice false.
/// </summary>
public class TrialRegistrationDialog : BaseDialogViewModel
{
    public TrialRegistrationDialog(TrialDialogMode mode)
    {
        Message = mode switch
        {
            TrialDialogMode.ActiveTrial => "You are using the Performance Seating trial. Register to extend your trial, or enter a license key.",
            TrialDialogMode.ExpiredLocal => "Your Performance Seating trial has expired. Register to extend your trial, purchase a license, or enter a license key.",
            _ => "Your extended Performance Seating trial has expired. Purchase a license, or enter a license key."
        };
        // Only the choices the prompt acts on for this mode are offered.
        RegisterVisible = mode != TrialDialogMode.ExpiredRegistered;
        PurchaseVisible = mode != TrialDialogMode.ActiveTrial;
        DoNotShowAgainVisible = mode == TrialDialogMode.ActiveTrial;
        RegisterCommand = new RelayCommand(parameter => { Registered = true; OkCommand.Execute(null); });
        PurchaseCommand = new RelayCommand(parameter => { Purchase = true; OkCommand.Execute(null); });
        LicenseCommand = new RelayCommand(parameter => { NavigateToLicense = true; OkCommand.Execute(null); });
    }

    public string Message { get; }
    public bool RegisterVisible { get; }
    public bool PurchaseVisible { get; }
    public bool DoNotShowAgainVisible { get; }

    public bool Registered { get; private set; }
    public bool Purchase { get; private set; }
    public bool NavigateToLicense { get; private set; }
    public bool DoNotShowAgain { get; set; }

    public ICommand RegisterCommand { get; }
    public ICommand PurchaseCommand { get; }
    public ICommand LicenseCommand { get; }

    public void ShowDialog()
    {
        new TrialRegistrationDialogView().ShowDialog(this);
    }
}
