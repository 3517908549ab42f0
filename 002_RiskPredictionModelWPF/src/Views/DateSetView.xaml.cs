using System.Windows.Controls;

namespace RiskPredictionModel.WPF.Views
{
    /// <summary>
    /// Interaction logic for DateSetView.xaml
    /// </summary>
    public partial class DateSetView : UserControl
    {
        /// <summary>
        /// Its named TextBoxes and Labels bind by convention to same-named view-model members, so
        /// renames must match.
        /// </summary>
        public DateSetView()
        {
            InitializeComponent();
        }
    }
}
