// Stand-in for Prism.Core (namespace Prism.Commands): commands that run a delegate.
using System.Windows.Input;

namespace Prism.Commands;

public class DelegateCommand : ICommand
{
    private readonly Action _execute;

    /// <summary>
    /// A null action is stored without complaint, unlike Prism, which throws ArgumentNullException.
    /// </summary>
    public DelegateCommand(Action execute) => _execute = execute;

    public event EventHandler? CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object? parameter) => true;

    public void Execute() => _execute();

    void ICommand.Execute(object? parameter) => _execute();
}

public class DelegateCommand<T> : ICommand
{
    private readonly Action<T> _execute;

    public DelegateCommand(Action<T> execute) => _execute = execute;

    public event EventHandler? CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object? parameter) => true;

    public void Execute(T parameter) => _execute(parameter);

    void ICommand.Execute(object? parameter) => _execute((T)parameter!);
}
