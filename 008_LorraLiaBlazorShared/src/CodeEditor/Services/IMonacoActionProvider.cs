/*
 * Monaco action provider exposing only a registration step and async disposal.
 */
using BlazorMonacoEditor;
using BlazorMonacoEditor.Services;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.CodeEditor.Services;

public interface IMonacoActionProvider : IAsyncDisposable
{
    Task Register();
}
