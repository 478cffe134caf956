/*
 * Editor component over an ICEContext that exposes the Monaco editor id and the URI of the active
 * model.
 */
using System;
using System.Reactive.Disposables;
using System.Text.Json;
using BlazorMonacoEditor;
using BlazorMonacoEditor.Scaffolding;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using OneOf.Types;

namespace LorraLia.Blazor.Shared.CodeEditor;

public partial class CodeTextEditor : BlazorReactiveComponent<ICEContext>
{
    public MonacoEditorId EditorId { get; }
    
    /// <summary>
    /// Recomputed on every read from the current ActiveTextModel.
    /// </summary>
    public Uri ActiveModelUri => GetModelUri(ActiveTextModel);
}
