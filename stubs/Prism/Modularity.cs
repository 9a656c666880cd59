// Stand-in for Prism.Core (namespace Prism.Modularity): modules and the catalogue that lists them.
using Prism.Ioc;

namespace Prism.Modularity;

public interface IModule
{
    void RegisterTypes(IContainerRegistry containerRegistry);

    void OnInitialized(IContainerProvider containerProvider);
}

public enum InitializationMode
{
    WhenAvailable
}

public interface IModuleCatalog
{
    IModuleCatalog AddModule<T>(InitializationMode mode) where T : IModule;
}

public class ModuleCatalog : IModuleCatalog
{
    /// <summary>Modules in the order they were added; every one loads at start.</summary>
    public List<Type> Modules { get; } = new();

    public IModuleCatalog AddModule<T>(InitializationMode mode) where T : IModule
    {
        Modules.Add(typeof(T));
        return this;
    }
}
