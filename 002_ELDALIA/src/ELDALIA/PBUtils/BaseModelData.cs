using System.ComponentModel;

namespace ELDALIA.PBUtils
{
    /// <summary>
    /// Base of bindable data models: raises PropertyChanged for the property named.
    /// </summary>
    public abstract class BaseModelData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
