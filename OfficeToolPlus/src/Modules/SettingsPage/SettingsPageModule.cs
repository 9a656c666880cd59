using Prism.Ioc;
using Prism.Modularity;

namespace OfficeToolPlus.Modules.SettingsPage
{
    /// <summary>
    /// Nothing in this build belongs to this module, so it registers nothing.
    /// </summary>
    public class SettingsPageModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}
