// Stand-in for Prism.Wpf (namespace Prism.Regions): named ContentControls that show the view
// registered for navigation.
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions;

public class NavigationParameters : Dictionary<string, object>
{
}

public class NavigationContext
{
    public NavigationContext(NavigationParameters parameters) => Parameters = parameters;

    public NavigationParameters Parameters { get; }
}

public interface INavigationAware
{
    void OnNavigatedTo(NavigationContext navigationContext);
}

public interface IRegionManager
{
    void RequestNavigate(string regionName, string source, NavigationParameters? navigationParameters = null);
}

public class RegionManager : IRegionManager
{
    /// <summary>
    /// Every RegionManager shares this one static table, unlike Prism, where each region manager
    /// keeps its own regions.
    /// </summary>
    private static readonly Dictionary<string, ContentControl> Regions = new();
    private readonly IContainerProvider _container;

    public RegionManager(IContainerProvider container) => _container = container;

    public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
        "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, RegionNameChanged));

    public static string GetRegionName(DependencyObject obj) => (string)obj.GetValue(RegionNameProperty);

    public static void SetRegionName(DependencyObject obj, string value) => obj.SetValue(RegionNameProperty, value);

    private static void RegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ContentControl control && e.NewValue is string name) Regions[name] = control;
    }

    /// <summary>
    /// Puts the view registered under <paramref name="source"/> into the region, then hands the
    /// parameters to the view or its view model. An unknown region or view changes nothing.
    /// </summary>
    public void RequestNavigate(string regionName, string source, NavigationParameters? navigationParameters = null)
    {
        if (!Regions.TryGetValue(regionName, out var region)) return;
        object view;
        try
        {
            // A fresh view is built on every navigation, unlike Prism, which reuses a view in the
            // region whose IsNavigationTarget returns true.
            view = _container.Resolve(typeof(object), source);
        }
        catch (KeyNotFoundException)
        {
            return;
        }

        region.Content = view;
        var context = new NavigationContext(navigationParameters ?? new NavigationParameters());
        (view as INavigationAware)?.OnNavigatedTo(context);
        ((view as FrameworkElement)?.DataContext as INavigationAware)?.OnNavigatedTo(context);
    }
}
