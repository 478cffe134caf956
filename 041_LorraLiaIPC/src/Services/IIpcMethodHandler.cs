/*
 * Declares a registry that routes parsed IPC arguments to handlers keyed by method name, and the
 * contract each handler implements.
 */
using System;

namespace LorraLia.IPC.Services;

public interface IIpcServiceHandler
{
    IDisposable AddHandler(IIpcMethodHandler handler);

    IDisposable AddHandler(string method, Action<IpcArguments> handler);

    void Handle(IpcArguments arguments);
}

public interface IIpcMethodHandler
{
    string Method { get; }

    void Handle(IpcArguments arguments);
}
