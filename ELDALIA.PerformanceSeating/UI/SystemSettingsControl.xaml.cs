/*
 * WPF user control code-behind; its constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace ELDALIA.PerformanceSeating.UI
{
    public partial class SystemSettingsControl : UserControl
    {
        public SystemSettingsControl()
        {
            InitializeComponent();
        }
    }
}
