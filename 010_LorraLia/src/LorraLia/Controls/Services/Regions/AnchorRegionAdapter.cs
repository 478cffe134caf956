/*
 * Holds a region adapter's input rectangle, anchor type and output rectangle as a disposable
 * reactive object.
 */
using System.Diagnostics;
using System.Reactive.Linq;
using LorraLia.Shared.Model;
using TordaLor;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace LorraLia.Controls.Services.Regions;

[DebuggerDisplay("Input={Input}, Anchor={AnchorType}, Output={Output}")]
public sealed class AnchorRegionAdapter : DisposableReactiveObject, IBidirectionalRegionAdapter
{
    /// <summary>
    /// Ten anchor values: None first, then the eight edge and corner positions clockwise from
    /// TopLeft, then Center.
    /// </summary>
    public static readonly RegionAnchorType[] KnownAnchorTypes = {
        RegionAnchorType.None,
        RegionAnchorType.TopLeft,
        RegionAnchorType.Top,
        RegionAnchorType.TopRight,
        RegionAnchorType.Right,
        RegionAnchorType.BottomRight,
        RegionAnchorType.Bottom,
        RegionAnchorType.BottomLeft,
        RegionAnchorType.Left,
        RegionAnchorType.Center
    };
    
    /// <summary>
    /// Get-only, so the same Output instance stays for the adapter's whole life.
    /// </summary>
    public ReactiveRectangle Output { get; } = new();
    /// <summary>
    /// Settable, unlike Output, and starts as a new instance rather than null.
    /// </summary>
    public ReactiveRectangle Input { get; set; } = new();
    public RegionAnchorType AnchorType { get; set; } = RegionAnchorType.None;
}
