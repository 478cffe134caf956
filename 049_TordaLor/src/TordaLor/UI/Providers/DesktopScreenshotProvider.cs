/*
 * Captures the virtual screen, which spans all monitors, saves it as a PNG named after its size
 * (for example __screenshot__3840x1080.png) and yields one unattached report item for it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TordaLor.UI.Providers;

internal sealed class DesktopScreenshotProvider : IExceptionReportItemProvider
{
    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo outputDirectory)
    {
        Rectangle bounds = SystemInformation.VirtualScreen;
        string fullName = outputDirectory.FullName;
        string filename = Path.Combine(fullName, "__screenshot__" + bounds.Width + "x" + bounds.Height + ".png");
        // As an iterator, nothing is captured until enumeration starts, and the image is disposed
        // once enumeration moves past the item.
        using (var screenshot = global::TordaLor.Native.UnsafeNative.GetDesktopImageViaCopyFromScreen(bounds))
        {
            screenshot.Save(filename);
            yield return new ExceptionReportItem
            {
                Description = "Screenshot at the time of error",
                Attachment = new FileInfo(filename),
                Attached = false
            };
        }
    }
}
