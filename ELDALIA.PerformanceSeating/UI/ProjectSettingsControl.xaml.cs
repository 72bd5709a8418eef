/*
 * Code-behind for a WPF user control whose layout is declared in its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ELDALIA.PerformanceSeating.UI
{
    public partial class ProjectSettingsControl : UserControl
    {
        public ProjectSettingsControl()
        {
            // Builds the XAML-declared controls; named elements stay null until this call runs.
            InitializeComponent();
        }
        

        private void ProjectReferenceLineSubControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
