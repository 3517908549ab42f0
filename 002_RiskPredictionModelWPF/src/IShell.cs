namespace RiskPredictionModel.WPF
{
    /// <summary>
    /// The contract of the main window's view model, which the bootstrapper shows at start.
    /// </summary>
    public interface IShell
    {
    }
}
