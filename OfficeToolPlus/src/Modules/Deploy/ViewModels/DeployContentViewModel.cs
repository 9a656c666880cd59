using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using OfficeToolPlus.Core.Helper;
using OfficeToolPlus.Office;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace OfficeToolPlus.Modules.Deploy.ViewModels
{
    /// <summary>
    /// A deployment configuration and its Deploy command, which runs the same deployment as the
    /// command-line deploy mode.
    /// </summary>
    public class DeployContentViewModel : BindableBase, INavigationAware
    {
        private string _description = string.Empty;
        private List<string> _products = new();
        private string _progress = string.Empty;
        private DelegateCommand? _deployCommand;

        public XMLConfiguration Configuration { get; private set; } = new();

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        /// <summary>
        /// Each product to add with its languages.
        /// </summary>
        public List<string> Products
        {
            get => _products;
            set => SetProperty(ref _products, value);
        }

        public string Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }

        public DelegateCommand DeployCommand => _deployCommand ??= new DelegateCommand(ExecuteDeployCommand);

        /// <summary>
        /// In ISO mode the window comes here with loadISOXml, and the configuration beside the app
        /// is loaded.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters.TryGetValue("loadISOXml", out var load) && load is true)
                LoadConfiguration("ConfigForISO.xml");
        }

        public void LoadConfiguration(string path)
        {
            Configuration = new XMLConfiguration();
            Configuration.LoadXMLFile(XElement.Load(path));
            Description = Configuration.Description;
            Products = Configuration.GetProductsToAdd()
                .Select(product => $"{product.ProductID} ({string.Join(", ", product.LanguageID)})").ToList();
        }

        private void ExecuteDeployCommand()
        {
            System.Threading.Tasks.Task.Run(() => CMDHelper.Deploy(Configuration, AddProgress))
                .ContinueWith(t => AddProgress(t.Exception!.InnerException!.Message), TaskContinuationOptions.OnlyOnFaulted);
        }

        private void AddProgress(string message)
        {
            Progress += message + "\n";
        }
    }
}
