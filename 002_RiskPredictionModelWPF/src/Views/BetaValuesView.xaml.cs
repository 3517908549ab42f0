using System.Windows.Controls;

namespace RiskPredictionModel.WPF.Views
{
    /// <summary>
    /// Interaction logic for BetaValuesView.xaml
    /// </summary>
    public partial class BetaValuesView : UserControl
    {
        /// <summary>
        /// Its named controls bind by convention to same-named view-model members, so renames
        /// must match.
        /// </summary>
        public BetaValuesView()
        {
            InitializeComponent();
        }
    }
}
