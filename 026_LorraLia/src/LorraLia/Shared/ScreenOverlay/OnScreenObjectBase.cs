/*
 * Provides the base overlay item as plain auto-properties on a logging reactive base; opacity
 * starts fully opaque at 1f and visibility starts false.
 */
using System.Drawing;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.ScreenOverlay;

public abstract class OnScreenObjectBase : DisposableReactiveObjectWithLogger, IOnScreenObject
{
    public OnScreenObjectId Id { get; }

    public Point Location { get; set; }

    public Size Size { get; set; }

    public float Opacity { get; set; } = 1f;

    public bool IsVisible { get; set; }
}
