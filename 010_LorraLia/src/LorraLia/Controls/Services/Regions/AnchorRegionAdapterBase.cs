/*
 * Holds the state shared by anchor-based region adapters: an input rectangle and an anchor type
 * that raise change notifications, plus an offset rectangle that only this class can assign.
 * Derived classes supply the offset math by overriding RecalculateOffset.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using LorraLia.Shared.Model;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Controls.Services.Regions;

[DebuggerDisplay("Input={" + nameof(Input) + "}, Anchor={" + nameof(AnchorType) + "}, Output={Output}")]
public abstract partial class AnchorRegionAdapterBase : DisposableReactiveObject
{
    private Rectangle input;
    private RegionAnchorType anchorType;
    private Rectangle offset;

    protected AnchorRegionAdapterBase()
    {
        // Registered in Anchors so that the verbose line is logged when the adapter is disposed.
        // The hexadecimal hash code tells instances apart in the log.
        Disposable.Create(
                () =>
                {
                    TordaLor.Scaffolding.Log.Instance.LogVerbose($"[RegionAnchorAdapter_{GetHashCode().ToString("X")}] Disposing");
                })
            .AddTo(Anchors);
    }

    /// <summary>
    /// Built once from every value of RegionAnchorType.
    /// </summary>
    public static readonly RegionAnchorType[] KnownAnchorTypes =
        Enum.GetValues(typeof(RegionAnchorType)).OfType<RegionAnchorType>().ToArray();

    public Rectangle Input
    {
        get => input;
        set => RaiseAndSetIfChanged(ref input, value);
    }

    public RegionAnchorType AnchorType
    {
        get => anchorType;
        set => RaiseAndSetIfChanged(ref anchorType, value);
    }

    public Rectangle Offset
    {
        get => offset;
        // The private setter lets outside code read Offset but not assign it.
        private set => RaiseAndSetIfChanged(ref offset, value);
    }

    protected abstract Rectangle RecalculateOffset(RegionAnchorType anchorType, Rectangle inputBounds);
}
