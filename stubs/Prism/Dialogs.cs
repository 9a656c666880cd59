// Stand-in for Prism.Wpf (namespace Prism.Services.Dialogs): registered dialog views shown in the
// registered dialog window.
using System.Windows;
using Prism.Ioc;

namespace Prism.Services.Dialogs;

public enum ButtonResult
{
    None,
    Cancel,
    Yes
}

public interface IDialogResult
{
    ButtonResult Result { get; }
}

public class DialogResult : IDialogResult
{
    public DialogResult(ButtonResult result) => Result = result;

    public ButtonResult Result { get; }
}

/// <summary>
/// A missing key throws KeyNotFoundException from this Dictionary indexer, unlike Prism's dialog
/// parameters, which return null.
/// </summary>
public class DialogParameters : Dictionary<string, object>
{
}

/// <summary>
/// Lacks CanCloseDialog and OnDialogClosed, unlike Prism's IDialogAware, so a view model here
/// cannot veto or observe the close.
/// </summary>
public interface IDialogAware
{
    string Title { get; }

    event Action<IDialogResult> RequestClose;

    void OnDialogOpened(DialogParameters parameters);
}

public interface IDialogWindow
{
    object Content { get; set; }

    object DataContext { get; set; }

    Window Owner { get; set; }

    string Title { get; set; }

    IDialogResult Result { get; set; }

    event EventHandler Closed;

    void Show();

    bool? ShowDialog();

    void Close();
}

public interface IDialogService
{
    void Show(string name, DialogParameters parameters, Action<IDialogResult>? callback);

    void ShowDialog(string name, DialogParameters parameters, Action<IDialogResult>? callback);
}

public class DialogService : IDialogService
{
    private readonly IContainerProvider _container;

    public DialogService(IContainerProvider container) => _container = container;

    public void Show(string name, DialogParameters parameters, Action<IDialogResult>? callback) =>
        ShowWindow(name, parameters, callback, false);

    public void ShowDialog(string name, DialogParameters parameters, Action<IDialogResult>? callback) =>
        ShowWindow(name, parameters, callback, true);

    /// <summary>
    /// The view model hears the parameters before the window opens; its RequestClose closes the
    /// window, and the callback gets that result, or None when the window was closed otherwise.
    /// </summary>
    private void ShowWindow(string name, DialogParameters parameters, Action<IDialogResult>? callback, bool modal)
    {
        var window = (IDialogWindow)_container.Resolve(typeof(IDialogWindow));
        var view = (FrameworkElement)_container.Resolve(typeof(FrameworkElement), name);
        var viewModel = (IDialogAware)_container.Resolve(typeof(IDialogAware), name);
        viewModel.OnDialogOpened(parameters);
        view.DataContext = viewModel;
        window.Content = view;
        window.DataContext = viewModel;
        window.Title = viewModel.Title;
        viewModel.RequestClose += result =>
        {
            window.Result = result;
            window.Close();
        };
        window.Closed += (_, _) => callback?.Invoke(window.Result ?? new DialogResult(ButtonResult.None));
        var owner = Application.Current?.MainWindow;
        if (owner != null && !ReferenceEquals(owner, window) && owner.IsVisible) window.Owner = owner;
        if (modal) window.ShowDialog();
        else window.Show();
    }
}
