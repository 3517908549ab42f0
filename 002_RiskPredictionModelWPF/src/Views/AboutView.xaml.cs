using System.Windows.Controls;

namespace RiskPredictionModel.WPF.Views
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : UserControl
    {
        /// <summary>
        /// Its named controls bind by convention to same-named view-model members, so renames
        /// must match.
        /// </summary>
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
