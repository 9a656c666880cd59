using OfficeToolPlus.Modules.Deploy.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace OfficeToolPlus.Modules.Deploy
{
    public class DeployModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Navigation requests target this view by its type name, DeployContent.
            containerRegistry.RegisterForNavigation<DeployContent>();
        }
    }
}
