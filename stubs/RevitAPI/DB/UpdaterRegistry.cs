// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>The updaters add-ins have registered in this session. A registered updater is enabled.</summary>
    public static class UpdaterRegistry
    {
        private static readonly Dictionary<UpdaterId, IUpdater> Registered = new Dictionary<UpdaterId, IUpdater>();

        /// <summary>Called by an add-in as it starts.</summary>
        public static void RegisterUpdater(IUpdater updater)
        {
            lock (Registered)
            {
                Registered.Add(updater.GetUpdaterId(), updater);
            }
        }

        public static bool IsUpdaterEnabled(UpdaterId id)
        {
            lock (Registered)
            {
                return Registered.ContainsKey(id);
            }
        }
    }
}
