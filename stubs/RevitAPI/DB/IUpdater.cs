// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>An add-in's handler that Revit runs when the elements it watches change.</summary>
    public interface IUpdater
    {
        void Execute(UpdaterData data);

        UpdaterId GetUpdaterId();

        ChangePriority GetChangePriority();

        string GetUpdaterName();

        string GetAdditionalInformation();
    }

    /// <summary>The kind of elements an updater changes.</summary>
    public enum ChangePriority
    {
        FreeStandingComponents
    }
}
