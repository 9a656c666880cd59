using OfficeToolPlus.Modules.Homepage.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace OfficeToolPlus.Modules.Homepage
{
    public class HomepageModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Navigation requests target this view by its type name, Home.
            containerRegistry.RegisterForNavigation<Home>();
        }
    }
}
