using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TordaLor.Scaffolding;

/// <summary>
/// Values of the properties by name, made on first use: setting a value that differs raises
/// PropertyChanged through the owner; commands are made once per property; an observable event
/// forwards whatever source was set last, also to those who subscribed before it was set.
/// </summary>
public sealed class PropertyStore
{
    private readonly Action<string> raisePropertyChanged;
    private readonly Dictionary<string, object> values = new();

    public PropertyStore(Action<string> raisePropertyChanged)
    {
        this.raisePropertyChanged = raisePropertyChanged;
    }

    public T Get<T>([CallerMemberName] string propertyName = null)
    {
        lock (values)
        {
            return values.TryGetValue(propertyName, out var value) ? (T)value : default;
        }
    }

    public void Set<T>(T value, [CallerMemberName] string propertyName = null)
    {
        lock (values)
        {
            if (values.TryGetValue(propertyName, out var current) && EqualityComparer<T>.Default.Equals((T)current, value))
            {
                return;
            }

            values[propertyName] = value;
        }

        raisePropertyChanged(propertyName);
    }

    public ICommand GetCommand(Action execute, [CallerMemberName] string propertyName = null)
    {
        return GetOrAdd(propertyName, () => CommandWrapper.Create(execute));
    }

    public ICommand GetCommand(Func<Task> execute, [CallerMemberName] string propertyName = null)
    {
        return GetOrAdd(propertyName, () => CommandWrapper.Create(execute));
    }

    public IObservable<T> GetObservableEvent<T>(string propertyName)
    {
        return GetSources<T>(propertyName).Switch();
    }

    public void SetObservableEvent<T>(string propertyName, IObservable<T> source)
    {
        GetSources<T>(propertyName).OnNext(source ?? Observable.Never<T>());
    }

    private BehaviorSubject<IObservable<T>> GetSources<T>(string propertyName)
    {
        return GetOrAdd(propertyName, () => new BehaviorSubject<IObservable<T>>(Observable.Never<T>()));
    }

    private T GetOrAdd<T>(string propertyName, Func<T> factory)
    {
        lock (values)
        {
            if (!values.TryGetValue(propertyName, out var value))
            {
                value = factory();
                values[propertyName] = value;
            }

            return (T)value;
        }
    }
}
