// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.UI
{
    /// <summary>Work an add-in asks Revit to run for it, from outside a command (a pane's button).</summary>
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }

    /// <summary>
    /// An event that runs its handler when raised. Revit would run it once idle; the stand-in
    /// runs it at once, in the session the host started.
    /// </summary>
    public class ExternalEvent
    {
        private readonly IExternalEventHandler _handler;

        private ExternalEvent(IExternalEventHandler handler)
        {
            _handler = handler;
        }

        /// <summary>The session the host started last.</summary>
        internal static Application Session { get; set; }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        public void Raise()
        {
            if (Session is null)
            {
                throw new Exceptions.InvalidOperationException($"External event \"{_handler.GetName()}\" is raised outside a session.");
            }

            _handler.Execute(new UIApplication(Session));
        }
    }
}
