/*
 * Blazor reactive component that takes a C# code editor and an orientation as parameters. Its
 * after-first-render hook returns an already completed task, so the first render starts no further
 * work.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using AntDesign;
using AntDesign.TableModels;
using LorraLia.Blazor.Shared.CodeEditor;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.CodeAnalysis;
using TordaLor.Blazor;
using TordaLor.Scaffolding;
using Orientation = System.Windows.Forms.Orientation;

namespace LorraLia.Blazor.Controls.CodeEditor;

public class CEUtilsToolbar : BlazorReactiveComponent
{
    [Parameter]
    public CsharpCodeEditor CodeEditor { get; set; }

    [Parameter]
    public Orientation Orientation { get; set; }

    protected override Task OnAfterFirstRenderAsync()
    {
        return Task.CompletedTask;
    }
}
