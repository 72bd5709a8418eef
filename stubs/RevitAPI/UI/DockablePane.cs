// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using System.Windows;

namespace Autodesk.Revit.UI
{
    /// <summary>Identifies a dockable pane.</summary>
    public class DockablePaneId
    {
        public DockablePaneId(Guid guid)
        {
            Guid = guid;
        }

        internal Guid Guid { get; }

        public override string ToString() => Guid.ToString();
    }

    /// <summary>Sets up a dockable pane's content when the pane is registered.</summary>
    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    /// <summary>
    /// The content a provider gives its pane: a WPF element. It is held as an object, so the
    /// stand-in loads where WPF does not exist.
    /// </summary>
    public class DockablePaneProviderData
    {
        private object _frameworkElement;

        public FrameworkElement FrameworkElement { get => (FrameworkElement)_frameworkElement; set => _frameworkElement = value; }
    }
}
