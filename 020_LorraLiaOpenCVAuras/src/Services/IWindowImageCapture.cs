using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using TordaLor.Native;

namespace LorraLia.OpenCVAuras.Services;

/// <summary>
/// Takes the current image of a window (the whole screen when window is null) for the capture triggers.
/// </summary>
public interface IWindowImageCapture
{
    WindowImageCapturedEventArgs Capture(IWindowHandle window);
}
