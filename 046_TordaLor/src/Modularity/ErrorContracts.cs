using System;
using DynamicData;
using TordaLor.Scaffolding;

namespace TordaLor.Modularity;

/// <summary>
/// An error reported by a component, as listed by error editors.
/// </summary>
public sealed record ErrorInfo(string Message, DateTimeOffset Timestamp)
{
    public Exception Exception { get; init; }
}

/// <summary>
/// Something that lists the errors it ran into.
/// </summary>
public interface IHasErrors : IDisposableReactiveObject
{
}

/// <summary>
/// Something that reports its errors through an error provider.
/// </summary>
public interface IHasErrorProvider
{
    ICanSetErrors ErrorProvider { get; }
}

/// <summary>
/// Keeps the errors reported to it, to be listed by error editors.
/// </summary>
public sealed class ErrorProvider : DisposableReactiveObject, ICanSetErrors
{
    private readonly SourceList<ErrorInfo> errors = new();

    public ErrorProvider()
    {
        errors.AddTo(Anchors);
    }

    public IObservableList<ErrorInfo> Errors => errors;

    public void SetError(ErrorInfo error)
    {
        errors.Add(error);
    }

    public void ClearErrors()
    {
        errors.Clear();
    }
}
