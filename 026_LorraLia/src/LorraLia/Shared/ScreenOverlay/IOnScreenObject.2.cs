/*
 * Base on-screen element with an id, a System.Drawing location and size, a float opacity, and
 * visibility.
 */
using System.Drawing;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.ScreenOverlay;

public interface IOnScreenObject : IDisposableReactiveObject
{
    OnScreenObjectId Id { get; }
    Point Location { get; set; }
    Size Size { get; set; }
    float Opacity { get; set; }
    bool IsVisible { get; set; }
}
