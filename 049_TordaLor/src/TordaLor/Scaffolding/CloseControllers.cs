using System;
using System.Linq;

namespace TordaLor.Scaffolding;

/// <summary>
/// Closes whatever it was made for, e.g. a dialog.
/// </summary>
public interface ICloseController
{
    void Close();
}

/// <summary>
/// Closes with a result.
/// </summary>
public interface ICloseController<in T>
{
    void Close(T result);
}

/// <summary>
/// Something closed through a controller handed to it.
/// </summary>
public interface ICloseable<T>
{
    ICloseController<T> CloseController { get; set; }
}

public sealed class CloseController : ICloseController
{
    private readonly Action closeAction;

    public CloseController(Action closeAction)
    {
        this.closeAction = closeAction;
    }

    public void Close()
    {
        closeAction();
    }
}

public sealed class CloseController<T> : ICloseController<T>
{
    private readonly Action<T> closeAction;

    public CloseController(Action<T> closeAction)
    {
        this.closeAction = closeAction;
    }

    public void Close(T result)
    {
        closeAction(result);
    }
}

/// <summary>
/// Keeps the result it was closed with.
/// </summary>
public sealed class CapturingCloseController<T> : ICloseController<T>
{
    public T Result { get; private set; }

    public bool IsClosed { get; private set; }

    public void Close(T result)
    {
        Result = result;
        IsClosed = true;
    }
}

/// <summary>
/// Closes each of its controllers, in order.
/// </summary>
public sealed class ForwardingCloseController<T> : ICloseController<T>
{
    private readonly ICloseController<T>[] controllers;

    public ForwardingCloseController(params ICloseController<T>[] controllers)
    {
        this.controllers = controllers.ToArray();
    }

    public void Close(T result)
    {
        foreach (var controller in controllers)
        {
            controller.Close(result);
        }
    }
}
