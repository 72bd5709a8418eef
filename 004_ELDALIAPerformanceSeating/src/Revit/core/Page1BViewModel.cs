using System;
using System.Collections.ObjectModel;
using System.Linq;
using ELDALIA.MVVMToolkit.BaseClass;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// A sample page: one check box per CheckBoxEnum value and a text of the checked ones.
    /// </summary>
    public class Page1BViewModel : BaseViewModel
    {
        private static Page1BViewModel _currentViewModel;

        public ObservableCollection<CheckBoxData> CheckBoxItems { get; } = new ObservableCollection<CheckBoxData>(
            Enum.GetValues(typeof(CheckBoxEnum)).Cast<CheckBoxEnum>().Select(x => new CheckBoxData { CheckEnum = x, Value = x.ToString() }));

        public string TextBoxString => string.Join(", ", CheckBoxItems.Where(x => x.IsSelected).Select(x => x.Value));

        public Page1BViewModel()
        {
            _currentViewModel = this;
        }

        /// <summary>
        /// Tells the page created last that its text changed.
        /// </summary>
        public static void UpdateTextBoxString()
        {
            _currentViewModel?.OnPropertyChanged("TextBoxString");
        }
    }
}
