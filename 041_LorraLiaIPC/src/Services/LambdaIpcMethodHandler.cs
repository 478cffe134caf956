/*
 * Wraps a delegate as an IIpcMethodHandler so that a method name can be bound to an inline action.
 */
global using System;
using TordaLor.Scaffolding;

namespace LorraLia.IPC.Services;

public sealed class LambdaIpcMethodHandler : DisposableReactiveObject, IIpcMethodHandler
{
    private readonly Action<IpcArguments> handler;

    public LambdaIpcMethodHandler(string method, Action<IpcArguments> handler)
    {
        Method = method;
        this.handler = handler;
    }

    public string Method { get; }

    public void Handle(IpcArguments arguments)
    {
        // Passes the arguments on unchanged; a null delegate from the constructor is not checked
        // and throws here.
        handler(arguments);
    }
}
