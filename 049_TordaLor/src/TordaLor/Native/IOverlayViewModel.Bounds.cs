using System.Drawing;

namespace TordaLor.Native;

public partial interface IOverlayViewModel
{
    /// <summary>
    /// Position and size of the overlay window in screen pixels.
    /// </summary>
    Rectangle Bounds { get; }

    int X { get; set; }

    int Y { get; set; }

    int Width { get; set; }

    int Height { get; set; }

    /// <summary>
    /// Size of the content the overlay shows (e.g. a window thumbnail).
    /// </summary>
    Size ThumbnailSize { get; }

    /// <summary>
    /// Size of the window the overlay shows content of.
    /// </summary>
    Size SourceWindowSize { get; }
}
