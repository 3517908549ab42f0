using System.Windows.Controls;

namespace RiskPredictionModel.WPF.Views
{
    /// <summary>
    /// Interaction logic for RiskRatesView.xaml
    /// </summary>
    public partial class RiskRatesView : UserControl
    {
        /// <summary>
        /// Grid rows pair each age label with its H1 and H2 boxes; renames break convention
        /// binding.
        /// </summary>
        public RiskRatesView()
        {
            InitializeComponent();
        }
    }
}
