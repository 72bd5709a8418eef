using System.Windows.Input;
using ELDALIA.MVVMToolkit.DialogServices;

namespace ELDALIA.PerformanceSeating.UI;

/// <summary>
/// Tells of a newer version. Download or Skip This Version sets its choice and closes the dialog;
/// Later, or closing it any other way, leaves both false.
/// </summary>
public class UpdateAvailableDialog : BaseDialogViewModel
{
    public UpdateAvailableDialog(string? currentVersion, string? latestVersion, string? notesUrl)
    {
        Message = $"Performance Seating {latestVersion} is available. You have version {currentVersion}.";
        NotesUrl = notesUrl;
        DownloadCommand = new RelayCommand(parameter => { DownloadRequested = true; OkCommand.Execute(null); });
        SkipVersionCommand = new RelayCommand(parameter => { SkipVersion = true; OkCommand.Execute(null); });
    }

    public string Message { get; }
    public string? NotesUrl { get; }

    public bool DownloadRequested { get; private set; }
    public bool SkipVersion { get; private set; }

    public ICommand DownloadCommand { get; }
    public ICommand SkipVersionCommand { get; }

    public void ShowDialog()
    {
        new UpdateAvailableDialogView().ShowDialog(this);
    }
}
