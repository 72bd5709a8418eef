/*
 * Small data holders for a window's checkbox and combo entries, each pairing an enum with a
 * display value.
 */
using Autodesk.Revit.DB;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using ELDALIA.PBUtils;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    public class CheckBoxData
    {
        public CheckBoxEnum CheckEnum { get; set; }
        public string Value { get; set; }
        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Every set, even to the same value, makes Page1BViewModel rebuild its text box
                // string.
                _isSelected = value;
                Page1BViewModel.UpdateTextBoxString();
            }
        }
    }

    public class Combo1Data
    {
        public Combo1Enum ComboEnum { get; set; }
        public string Value { get; set; }

    }
}
