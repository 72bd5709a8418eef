using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ELDALIA.MVVMToolkit.BaseClass
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for the property named, or for the
    /// calling property when no name is given.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
