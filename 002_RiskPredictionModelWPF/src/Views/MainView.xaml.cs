using System.Windows;

namespace RiskPredictionModel.WPF.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        /// <summary>
        /// Controls named with x:Name are bound by Caliburn.Micro naming conventions to view-model
        /// members.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }
    }
}
