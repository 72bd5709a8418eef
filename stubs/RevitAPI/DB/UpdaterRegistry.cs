// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// The updaters add-ins have registered in this session, with their triggers. When a
    /// transaction commits on an open document, each registered updater that a trigger covers runs with
    /// the elements it covers; what an updater changes is offered in turn to the other updaters,
    /// for a few rounds at most.
    /// </summary>
    public static class UpdaterRegistry
    {
        private const int Rounds = 10;

        private static readonly List<Registration> Registered = new List<Registration>();

        /// <summary>Called by an add-in as it starts; the updater is enabled, with no trigger.</summary>
        public static void RegisterUpdater(IUpdater updater)
        {
            lock (Registered)
            {
                if (Registered.Any(registration => registration.Id.Equals(updater.GetUpdaterId())))
                {
                    throw new Exceptions.ArgumentException($"Updater \"{updater.GetUpdaterName()}\" is already registered.");
                }

                Registered.Add(new Registration(updater));
            }
        }

        public static void UnregisterUpdater(UpdaterId id)
        {
            lock (Registered)
            {
                Registered.Remove(Find(id));
            }
        }

        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change)
        {
            lock (Registered)
            {
                Find(id).Triggers.Add((filter, change));
            }
        }

        /// <summary>True when the updater is registered: a registered updater is enabled.</summary>
        public static bool IsUpdaterEnabled(UpdaterId id)
        {
            lock (Registered)
            {
                return Registered.Any(registration => registration.Id.Equals(id));
            }
        }

        /// <summary>Runs the updaters on a committing transaction's changes, inside that transaction.</summary>
        internal static void Run(Document document, ElementChanges changes)
        {
            var pending = new List<(Registration Source, ElementChanges Changes)> { (null, changes) };
            for (int round = 0; round < Rounds && pending.Count > 0; round++)
            {
                var next = new List<(Registration, ElementChanges)>();
                foreach (var (source, batch) in pending)
                {
                    Registration[] enabled;
                    lock (Registered)
                    {
                        enabled = Registered.Where(registration => registration != source).ToArray();
                    }

                    foreach (Registration registration in enabled)
                    {
                        var (added, modified, deleted) = batch.Matching(registration.Triggers);
                        if (added.Count + modified.Count + deleted.Count == 0)
                        {
                            continue;
                        }

                        var made = document.Changes = new ElementChanges();
                        registration.Updater.Execute(new UpdaterData(document, added, modified, deleted));
                        if (!made.IsEmpty)
                        {
                            next.Add((registration, made));
                        }
                    }
                }

                pending = next;
            }
        }

        private static Registration Find(UpdaterId id) =>
            Registered.FirstOrDefault(registration => registration.Id.Equals(id))
            ?? throw new Exceptions.ArgumentException("No updater is registered under this id.");

        private class Registration
        {
            public Registration(IUpdater updater)
            {
                Updater = updater;
                Id = updater.GetUpdaterId();
            }

            public IUpdater Updater { get; }

            public UpdaterId Id { get; }

            public List<(ElementFilter Filter, ChangeType Change)> Triggers { get; } = new List<(ElementFilter, ChangeType)>();
        }
    }

    /// <summary>What an updater is given when it runs: its document and the elements its triggers cover.</summary>
    public class UpdaterData
    {
        private readonly Document _document;
        private readonly ICollection<ElementId> _added;
        private readonly ICollection<ElementId> _modified;
        private readonly ICollection<ElementId> _deleted;

        internal UpdaterData(Document document, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted)
        {
            _document = document;
            _added = added;
            _modified = modified;
            _deleted = deleted;
        }

        public Document GetDocument() => _document;

        public ICollection<ElementId> GetAddedElementIds() => _added;

        public ICollection<ElementId> GetModifiedElementIds() => _modified;

        public ICollection<ElementId> GetDeletedElementIds() => _deleted;
    }
}
