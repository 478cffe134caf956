/*
 * Declares what every overlay item exposes: a read-only identifier plus settable position, size,
 * opacity and visibility.
 */
using System.Drawing;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.Shared.ScreenOverlay;

public interface IOnScreenObject : IDisposableReactiveObject
{
    OnScreenObjectId Id { get; }
    
    Point Location { get; set; }
    
    Size Size { get; set; }
    
    float Opacity { get; set; }
    
    bool IsVisible { get; set; }
}
