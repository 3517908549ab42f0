using System.Collections.ObjectModel;

namespace RiskPredictionModel.WPF.Helpers
{
    public static class ComboBoxHelpers
    {
        /// <summary>
        /// The answers of the Yes/No questions. MainViewModel shows the first item while nothing
        /// is chosen, and ClearValues sets "Unknown".
        /// </summary>
        public static ObservableCollection<string> GetComboBoxItems()
        {
            return new ObservableCollection<string> { "No", "Yes", "Unknown" };
        }
    }
}
