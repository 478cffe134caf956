/*
 * Disposable scripting API that opens a Blazor window for component type T, with an optional data
 * context.
 */
using System;
using LorraLia.Scripting.Api;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor.Wpf;

namespace LorraLia.Shared.Scripting;

public interface IDialogWindowUnstableScriptingApi : IScriptingApi, IDisposable
{
    IBlazorWindow CreateWindow<T>(object dataContext = null) where T : IComponent;
}
