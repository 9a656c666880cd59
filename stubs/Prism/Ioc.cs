// Stand-in for Prism.Core / Prism.Wpf (namespace Prism.Ioc): the container interfaces and the
// registration helpers that the app calls.
using System.Windows;
using Prism.Services.Dialogs;

namespace Prism.Ioc;

public interface IContainerProvider
{
    /// <summary>Builds a registered type, or any concrete class, through its constructor.</summary>
    object Resolve(Type type, string? name = null);
}

public interface IContainerRegistry
{
    /// <summary>A new instance of <paramref name="to"/> on each resolve; a name marks a view.</summary>
    IContainerRegistry Register(Type from, Type to, string? name = null);

    IContainerRegistry RegisterInstance(Type type, object instance);
}

public static class ContainerExtensions
{
    public static T Resolve<T>(this IContainerProvider container) => (T)container.Resolve(typeof(T));

    public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom =>
        registry.Register(typeof(TFrom), typeof(TTo));

    public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance) where T : notnull =>
        registry.RegisterInstance(typeof(T), instance);

    /// <summary>The view that <c>RequestNavigate</c> shows under this name (the class name by default).</summary>
    public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry, string? name = null) =>
        registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

    /// <summary>The view and view model that the dialog service shows under this name.</summary>
    public static IContainerRegistry RegisterDialog<TView, TViewModel>(this IContainerRegistry registry, string? name = null)
        where TView : FrameworkElement where TViewModel : IDialogAware
    {
        name ??= typeof(TView).Name;
        return registry.Register(typeof(FrameworkElement), typeof(TView), name).Register(typeof(IDialogAware), typeof(TViewModel), name);
    }

    /// <summary>The window that hosts every dialog.</summary>
    public static IContainerRegistry RegisterDialogWindow<TWindow>(this IContainerRegistry registry) where TWindow : IDialogWindow =>
        registry.Register(typeof(IDialogWindow), typeof(TWindow));
}
