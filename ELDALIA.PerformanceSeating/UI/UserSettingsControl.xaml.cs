/*
 * WPF user control whose constructor just builds its interface from the paired XAML.
 */
using System.Windows.Controls;

namespace ELDALIA.PerformanceSeating.UI
{
    public partial class UserSettingsControl : UserControl
    {
        public UserSettingsControl()
        {
            InitializeComponent();
        }
    }   
}
