using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reflection;
using TordaLor.Scaffolding;

namespace TordaLor.Bindings;

/// <summary>
/// Follows PropertyPath ("A.B.C") from Source: listens to every object on the path that raises
/// PropertyChanged and reads the value again when a step changes. A null step gives no value; an
/// unknown property gives no value and an Error.
/// </summary>
public sealed class PropertyPathWatcher : DisposableReactiveObject, IValueWatcher
{
    private readonly SerialDisposable pathSubscriptions = new();
    private object source;
    private string propertyPath;
    private bool hasValue;
    private object value;
    private Exception error;

    public PropertyPathWatcher()
    {
        pathSubscriptions.AddTo(Anchors);
    }

    public object Source
    {
        get => source;
        set
        {
            RaiseAndSetIfChanged(ref source, value);
            Refresh();
        }
    }

    public string PropertyPath
    {
        get => propertyPath;
        set
        {
            RaiseAndSetIfChanged(ref propertyPath, value);
            Refresh();
        }
    }

    public bool HasValue
    {
        get => hasValue;
        private set => RaiseAndSetIfChanged(ref hasValue, value);
    }

    public object Value
    {
        get => value;
        private set => RaiseAndSetIfChanged(ref this.value, value);
    }

    public Exception Error
    {
        get => error;
        private set => RaiseAndSetIfChanged(ref error, value);
    }

    private void Refresh()
    {
        if (Anchors.IsDisposed)
        {
            return;
        }

        var subscriptions = new CompositeDisposable();
        pathSubscriptions.Disposable = subscriptions;

        var current = source;
        var steps = string.IsNullOrEmpty(propertyPath) ? Array.Empty<string>() : propertyPath.Split('.');
        if (current == null || steps.Length == 0)
        {
            SetResult(false, null, null);
            return;
        }

        foreach (var step in steps)
        {
            if (current == null)
            {
                SetResult(false, null, null);
                return;
            }

            if (current is INotifyPropertyChanged notifier)
            {
                var stepName = step;
                PropertyChangedEventHandler handler = (_, args) =>
                {
                    if (string.IsNullOrEmpty(args.PropertyName) || args.PropertyName == stepName)
                    {
                        Refresh();
                    }
                };
                notifier.PropertyChanged += handler;
                subscriptions.Add(Disposable.Create(() => notifier.PropertyChanged -= handler));
            }

            var property = current.GetType().GetProperty(step, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
            {
                SetResult(false, null, new BindingException($"Property {step} of path {propertyPath} is not found in {current.GetType()}"));
                return;
            }

            current = property.GetValue(current);
        }

        SetResult(true, current, null);
    }

    private void SetResult(bool resultHasValue, object resultValue, Exception resultError)
    {
        Value = resultValue;
        Error = resultError;
        HasValue = resultHasValue;
    }
}
