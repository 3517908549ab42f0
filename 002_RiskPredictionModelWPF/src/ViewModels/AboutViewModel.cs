/*
 * Supplies the About screen's text: the executing assembly's version, prefixed with "Version: ",
 * plus an about message and email address read from shared resources.
 */
using System.Reflection;
using Caliburn.Micro;
using RiskPredictionModel.Common;

namespace RiskPredictionModel.WPF.ViewModels
{
    public class AboutViewModel : Screen
    {
        public string Version => $"Version: {Assembly.GetExecutingAssembly().GetName().Version}";

        public string AboutMessage => RiskPredictionModelResources.AboutMessage;
        public string Email => RiskPredictionModelResources.Email;

        public AboutViewModel()
        {
            DisplayName = "Risk Prediction Model";
        }
    }
}
