using System;
using System.Drawing;

namespace TordaLor.Native;

/// <summary>
/// Follows the on-screen bounds of the window set in Window; Bounds is null while no window is set
/// or its bounds cannot be read.
/// </summary>
public interface IWindowBoundsTracker : IDisposable
{
    IWindowHandle Window { get; set; }

    Rectangle? Bounds { get; }
}

public interface IWindowBoundsTrackerFactory
{
    /// <summary>
    /// Bounds of the window now and after each move or resize.
    /// </summary>
    IObservable<Rectangle?> Track(IWindowHandle window);

    IWindowBoundsTracker CreateTracker();
}
