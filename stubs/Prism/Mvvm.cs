// Stand-in for Prism.Core and Prism.Wpf (namespace Prism.Mvvm): property change notification and
// the view-to-view-model wiring.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;
using Prism.Ioc;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.DryIoc")]

namespace Prism.Mvvm;

public abstract class BindableBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
        storage = value;
        RaisePropertyChanged(propertyName);
        return true;
    }

    protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

public static class ViewModelLocator
{
    internal static IContainerProvider? Container { get; set; }

    public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
        "AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, AutoWireViewModelChanged));

    public static bool GetAutoWireViewModel(DependencyObject obj) => (bool)obj.GetValue(AutoWireViewModelProperty);

    public static void SetAutoWireViewModel(DependencyObject obj, bool value) => obj.SetValue(AutoWireViewModelProperty, value);

    /// <summary>
    /// Views.XView and Views.X take ViewModels.XViewModel from the same assembly, built by the
    /// container.
    /// </summary>
    private static void AutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not FrameworkElement view || !(bool)e.NewValue) return;
        var viewType = view.GetType();
        var name = viewType.FullName!.Replace(".Views.", ".ViewModels.");
        if (!name.EndsWith("View")) name += "View";
        // A view with no matching view model throws here, unlike Prism, which leaves its
        // DataContext unset.
        var viewModelType = viewType.Assembly.GetType(name + "Model")
                            ?? throw new InvalidOperationException($"No view model for {viewType.FullName}.");
        view.DataContext = Container != null ? Container.Resolve(viewModelType) : Activator.CreateInstance(viewModelType);
    }
}
