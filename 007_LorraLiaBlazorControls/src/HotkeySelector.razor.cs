/*
 * Parameters for a Blazor hotkey picker: the bound HotkeyGesture with its change callback, plus
 * flags for which kinds of input it accepts.
 */
using System.Reactive.Linq;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Scaffolding;
using TordaLor.UI;

namespace LorraLia.Blazor.Controls;

public partial class HotkeySelector : BlazorReactiveComponent
{
    [Parameter]
    public HotkeyGesture Hotkey { get; set; }
    
    [Parameter]
    public EventCallback<HotkeyGesture> HotkeyChanged { get; set; }
    
    /// <summary>
    /// Only this flag defaults to true; the other Accepts flags start false.
    /// </summary>
    [Parameter]
    public bool AcceptsModifiers { get; set; } = true;
    
    [Parameter]
    public bool AcceptsMouseWheel { get; set; }
    
    [Parameter]
    public bool AcceptsReturn { get; set; }
    
    [Parameter]
    public bool AcceptsTab { get; set; }
    
    [Parameter]
    public bool AcceptsMouseKeys { get; set; }
    
    [Parameter]
    public bool IsCompact { get; set; }

    public bool IsInEditMode { get;  }
}
