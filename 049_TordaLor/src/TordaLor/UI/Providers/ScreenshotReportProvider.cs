/*
 * Captures the whole virtual desktop across all monitors, saves it under a .png name in the report
 * directory, and yields it as a single unattached report item.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using TordaLor.Native;
using Point = System.Drawing.Point;

namespace TordaLor.UI.Providers;

internal sealed class ScreenshotReportProvider : IExceptionReportItemProvider
{
    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo reportDirectory)
    {
        var bounds = System.Windows.Forms.SystemInformation.VirtualScreen;
        // The bitmap is disposed when the enumeration finishes or is disposed, after the file has
        // been saved.
        using var screenshot = UnsafeNative.GetDesktopImageViaCopyFromScreen(bounds);
        // The name records the capture size; two side-by-side 1920x1080 monitors give
        // Screenshot~3840-1080.png.
        var imagePath = Path.Combine(reportDirectory.FullName, $"Screenshot~{bounds.Width}-{bounds.Height}.png");
        screenshot.Save(imagePath);
        yield return new ExceptionReportItem
        {
            Description = "desktop screenshot",
            Attachment = new FileInfo(imagePath),
            Attached = false
        };
    }
}
