using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using RiskPredictionModel.Common.Data;

namespace RiskPredictionModel.WPF
{
    /// <summary>
    /// Interaction logic for App.xaml. The application starts through the bootstrapper that
    /// App.xaml holds as a resource.
    /// </summary>
    public partial class App : Application
    {
    }

    /// <summary>
    /// Caliburn.Micro bootstrapper with a MEF container: MainViewModel is exported as the IShell
    /// and imports the one WindowManager and the one EventAggregator given here.
    /// </summary>
    public class AppBootstrapper : BootstrapperBase
    {
        private CompositionContainer _container;

        public AppBootstrapper()
        {
            Initialize();
        }

        protected override void Configure()
        {
            _container = new CompositionContainer(new AggregateCatalog(AssemblySource.Instance.Select(x => new AssemblyCatalog(x)).OfType<ComposablePartCatalog>()));

            var batch = new CompositionBatch();
            batch.AddExportedValue<IWindowManager>(new WindowManager());
            batch.AddExportedValue<IEventAggregator>(new EventAggregator());
            _container.Compose(batch);
        }

        protected override object GetInstance(Type serviceType, string key)
        {
            var contract = string.IsNullOrEmpty(key) ? AttributedModelServices.GetContractName(serviceType) : key;
            var exports = _container.GetExportedValues<object>(contract).ToList();

            if (exports.Any())
            {
                return exports.First();
            }

            throw new Exception($"Could not locate any instances of contract {contract}.");
        }

        protected override IEnumerable<object> GetAllInstances(Type serviceType)
        {
            return _container.GetExportedValues<object>(AttributedModelServices.GetContractName(serviceType));
        }

        protected override void BuildUp(object instance)
        {
            _container.SatisfyImportsOnce(instance);
        }

        /// <summary>
        /// On the first start the database does not exist yet: it is created and seeded before the
        /// main window is shown.
        /// </summary>
        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            using (var dataService = new DataService())
            {
                dataService.CreateDatabaseIfMissing();
            }

            DisplayRootViewFor<IShell>();
        }
    }
}
