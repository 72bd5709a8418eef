/*
 * Abstract base for parameterless commands; GetMethod gives the runtime type name plus ",Execute"
 * as their log key.
 */
namespace ELDALIA.PerformanceSeating.Revit.core
{
    public abstract class BaseWrappedCommand
    {
        protected BaseWrappedCommand()
        {
        }

        public abstract void Execute();

        public string GetMethod()
        {
            return GetType().ToString() + ",Execute";
        }
    }
}
