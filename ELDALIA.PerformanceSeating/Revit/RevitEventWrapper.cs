using Autodesk.Revit.UI;

namespace ELDALIA.PerformanceSeating.Revit
{
    /// <summary>
    /// An external event that carries an argument: Raise keeps the argument and raises the event,
    /// and Revit then runs Execute with it where the API may be used. Create it where the API may
    /// be used (a command or the start-up).
    /// </summary>
    public abstract class RevitEventWrapper<T> : IExternalEventHandler
    {
        private readonly ExternalEvent _externalEvent;
        private T _args;

        protected RevitEventWrapper()
        {
            _externalEvent = ExternalEvent.Create(this);
        }

        public void Raise(T args)
        {
            _args = args;
            _externalEvent.Raise();
        }

        public void Execute(UIApplication app)
        {
            Execute(app, _args);
        }

        public abstract void Execute(UIApplication app, T args);

        public string GetName()
        {
            return GetType().Name;
        }
    }
}
