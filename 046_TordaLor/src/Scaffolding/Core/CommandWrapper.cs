using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TordaLor.Scaffolding;

/// <summary>
/// Command bound by views; IsBusy is set while an asynchronous execution runs.
/// </summary>
public interface ICommandWrapper : ICommand, IDisposableReactiveObject
{
    bool IsBusy { get; }

    Task ExecuteAsync(object parameter = null);
}

public sealed class CommandWrapper : DisposableReactiveObject, ICommandWrapper
{
    private readonly Func<object, Task> execute;
    private readonly Func<object, bool> canExecute;
    private bool isBusy;

    private CommandWrapper(Func<object, Task> execute, Func<object, bool> canExecute = null)
    {
        this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        this.canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged;

    public bool IsBusy
    {
        get => isBusy;
        private set
        {
            RaiseAndSetIfChanged(ref isBusy, value);
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public static CommandWrapper Create(Action execute) => new(_ =>
    {
        execute();
        return Task.CompletedTask;
    });

    public static CommandWrapper Create(Func<Task> execute) => new(_ => execute());

    public static CommandWrapper Create<TParam>(Action<TParam> execute) => new(x =>
    {
        execute((TParam) x);
        return Task.CompletedTask;
    });

    public static CommandWrapper Create<TParam>(Func<TParam, Task> execute) => new(x => execute((TParam) x));

    public bool CanExecute(object parameter) => !IsBusy && (canExecute == null || canExecute(parameter));

    public async void Execute(object parameter) => await ExecuteAsync(parameter);

    public async Task ExecuteAsync(object parameter = null)
    {
        IsBusy = true;
        try
        {
            await execute(parameter);
        }
        finally
        {
            IsBusy = false;
        }
    }
}
