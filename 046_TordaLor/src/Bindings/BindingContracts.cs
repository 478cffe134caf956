using System.ComponentModel;
using DynamicData;
using TordaLor.Scaffolding;

namespace TordaLor.Bindings;

/// <summary>
/// A value that can be bound to a property; HasValue is false while no value can be read.
/// </summary>
public interface IValueProvider : INotifyPropertyChanged
{
    bool HasValue { get; }

    object Value { get; }

    Exception Error { get; }
}

/// <summary>
/// Reads the value at PropertyPath ("A.B.C") of Source and follows its changes.
/// </summary>
public interface IValueWatcher : IValueProvider, IDisposable
{
    object Source { get; set; }

    string PropertyPath { get; }
}

/// <summary>
/// Copies the value of SourceWatcher into the property at TargetPropertyPath of its owner until
/// disposed.
/// </summary>
public interface IReactiveBinding : IDisposable
{
    string TargetPropertyPath { get; }

    IValueProvider SourceWatcher { get; }
}

/// <summary>
/// An object whose properties can be bound to value providers, one binding per target path.
/// </summary>
public interface IBindableReactiveObject : IDisposableReactiveObject
{
    IObservableCache<IReactiveBinding, string> Bindings { get; }

    IReactiveBinding AddOrUpdateBinding(IValueProvider valueSource, string targetPropertyPath);

    void RemoveBinding(string targetPropertyPath);
}

public sealed class BindingException : Exception
{
    public BindingException(string message) : base(message)
    {
    }
}
