global using System;
using TordaLor.Scaffolding;

namespace LorraLia.IPC.Services;

/// <summary>
/// Handler for one named method; disposal comes from DisposableReactiveObject.
/// </summary>
public sealed class LambdaIpcMethodHandler : DisposableReactiveObject, IIpcMethodHandler
{
    public string Method { get; }

    public void Handle(IpcArguments arguments)
    {
    }
}
