/*
 * Toolbar component whose model is an ICEContext, with AntDesign's ModalService injected for
 * opening dialogs.
 */
using AntDesign;
using LorraLia.Repl;
using Microsoft.AspNetCore.Components;
using OneOf;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.Blazor.Shared.CodeEditor;

public partial class CodeEditorLeftToolbar : BlazorReactiveComponent<ICEContext>
{
    [Inject]
    public ModalService ModalService { get; init; }
}
