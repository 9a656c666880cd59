// Stand-in for Prism.DryIoc (PrismApplication) and its container: a small reflection container in
// place of DryIoc, and the bootstrap in the order the app relies on.
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Prism.DryIoc;

public abstract class PrismApplication : Application
{
    private readonly ReflectionContainer _container = new();

    public IContainerProvider Container => _container;

    protected abstract Window? CreateShell();

    protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

    protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
    {
    }

    /// <summary>
    /// Container, the app's registrations, the module catalogue, each module's RegisterTypes then
    /// OnInitialized, and last the shell, shown unless CreateShell returns null.
    /// </summary>
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        _container.RegisterInstance(typeof(IContainerProvider), _container)
            .RegisterInstance(typeof(IEventAggregator), new EventAggregator())
            .RegisterInstance(typeof(IRegionManager), new RegionManager(_container))
            .RegisterInstance(typeof(IDialogService), new DialogService(_container));
        ViewModelLocator.Container = _container;
        RegisterTypes(_container);

        var catalog = new ModuleCatalog();
        ConfigureModuleCatalog(catalog);
        var modules = catalog.Modules.Select(type => (IModule)_container.Resolve(type)).ToList();
        // Every module registers before any module initialises, unlike Prism, which calls
        // RegisterTypes and then OnInitialized one module at a time.
        modules.ForEach(module => module.RegisterTypes(_container));
        modules.ForEach(module => module.OnInitialized(_container));

        // The shell is created after the modules initialise, unlike Prism, which creates the shell
        // first and initialises the modules before showing it.
        var shell = CreateShell();
        if (shell != null)
        {
            MainWindow = shell;
            shell.Show();
        }
    }

    private sealed class ReflectionContainer : IContainerProvider, IContainerRegistry
    {
        private readonly Dictionary<(Type, string?), Type> _types = new();
        private readonly Dictionary<Type, object> _instances = new();

        public IContainerRegistry Register(Type from, Type to, string? name = null)
        {
            _types[(from, name)] = to;
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            _instances[type] = instance;
            return this;
        }

        public object Resolve(Type type, string? name = null)
        {
            if (name == null && _instances.TryGetValue(type, out var instance)) return instance;
            if (_types.TryGetValue((type, name), out var implementation)) type = implementation;
            else if (name != null) throw new KeyNotFoundException($"Nothing is registered as '{name}' for {type.Name}.");
            if (type.IsAbstract) throw new InvalidOperationException($"{type.FullName} is not registered.");

            // The constructor with the most parameters, each of them resolved in turn.
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}
