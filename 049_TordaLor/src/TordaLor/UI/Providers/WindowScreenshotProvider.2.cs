/*
 * Captures images of this process's titled, visible, non-minimized windows and saves each one as a
 * file in the report's output directory. Windows are re-enumerated, filtered, and ordered from
 * smallest to largest area before capture runs through SelectSafe. Because the method is an
 * iterator, nothing is refreshed, captured or written until its result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.WindowSeekers;

namespace TordaLor.UI.Providers;

internal sealed class WindowScreenshotProvider : IExceptionReportItemProvider
{
    private readonly IWindowSeeker windowSeeker;

    public WindowScreenshotProvider(IWindowSeeker windowSeeker)
    {
        this.windowSeeker = windowSeeker;
    }

    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo outputDirectory)
    {
        windowSeeker.Refresh();
        // A window qualifies only if it belongs to this process, has a non-empty title, is visible
        // and not iconic, and its bounds area is above 100.
        var candidates = windowSeeker.Windows
            .Where(window => window.ProcessId == Environment.ProcessId)
            .ToArray()
            .Where(window => !string.IsNullOrEmpty(window.Title))
            .Select(window => new CaptureTarget<IWindowHandle, double, bool>(window, window.WindowBounds.Size.Area(), window.IsVisible && !window.IsIconic))
            .Where(target => target.CanScreenshot && target.Area > 100)
            .OrderBy(target => target.Area)
            .ToArray();
        var screenshots = candidates
            .SelectSafe(target => new WindowScreenshot<IWindowHandle, Bitmap>(target.Window, UnsafeNative.GetWindowImageViaCopyFromScreen(target.Window.Handle, Rectangle.Empty)));
        foreach (var screenshot in screenshots)
        {
            // Invalid file-name characters are dropped by splitting on them and rejoining with
            // underscores, so a title "a/b" becomes "a_b".
            var safeTitle = string.Join("_", screenshot.Window.Title.Split(Path.GetInvalidFileNameChars()));
            var screenshotPath = Path.Combine(outputDirectory.FullName, $"window_{safeTitle}_{screenshot.Screenshot.Width}x{screenshot.Screenshot.Height}_{screenshot.Window.Handle.ToHexadecimal()}{ResourceStrings.rgdserambp(889)}");
            screenshot.Screenshot.Save(screenshotPath);
            // The bitmap is disposed right after saving and before the item is yielded, so the
            // consumer receives only the file.
            screenshot.Screenshot.Dispose();
            yield return new ExceptionReportItem
            {
                Description = ResourceStrings.rgdserambp(892) + screenshot.Window.Title,
                Attachment = new FileInfo(screenshotPath),
                Attached = true
            };
        }
    }
}
