using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.Graphics.Scaffolding;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using TordaLor.Native;
using Device = SharpDX.Direct3D11.Device;

namespace LorraLia.OpenCVAuras.Services;

/// <summary>
/// Captures through DXGI desktop duplication of the primary output (Windows 8 and later): the next desktop frame is
/// copied from the GPU and cut to the window's bounds. Windows only.
/// </summary>
internal sealed class DesktopDuplicationWindowCapture : IWindowImageCapture
{
    private static readonly TimeSpan FrameTimeout = TimeSpan.FromMilliseconds(500);

    public WindowImageCapturedEventArgs Capture(IWindowHandle window)
    {
        if (!OperatingSystem.IsWindows())
        {
            throw new PlatformNotSupportedException("Window capture uses DXGI desktop duplication, which exists on Windows only");
        }

        using var factory = new Factory1();
        using var adapter = factory.GetAdapter1(0);
        using var device = new Device(adapter);
        using var output = adapter.GetOutput(0);
        using var output1 = output.QueryInterface<Output1>();
        using var duplication = output1.DuplicateOutput(device);

        var desktopBounds = output.Description.DesktopBounds;
        var desktop = new Rectangle(desktopBounds.Left, desktopBounds.Top, desktopBounds.Right - desktopBounds.Left, desktopBounds.Bottom - desktopBounds.Top);
        var region = window == null ? desktop : Rectangle.Intersect(desktop, window.WindowBounds);
        if (region.Width <= 0 || region.Height <= 0)
        {
            throw new InvalidOperationException($"Window {window} lies outside of the captured output {desktop}");
        }

        duplication.AcquireNextFrame((int)FrameTimeout.TotalMilliseconds, out _, out var frame);
        try
        {
            using var texture = frame.QueryInterface<Texture2D>();
            using var bitmap = texture.CopyToBitmap(device, new Rectangle(region.X - desktop.X, region.Y - desktop.Y, region.Width, region.Height));
            using var bgra = new Image<Bgra, byte>(bitmap.Width, bitmap.Height);
            bgra.CopyFromBitmap(bitmap);
            return new WindowImageCapturedEventArgs { InputImage = bgra.Convert<Bgr, byte>() };
        }
        finally
        {
            frame.Dispose();
            duplication.ReleaseFrame();
        }
    }
}
