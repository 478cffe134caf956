/*
 * Captures this process's own titled, visible, non-minimized windows as PNG files in the report
 * directory and yields one attached report item per image. Windows are refreshed from the seeker,
 * filtered, sized, sorted smallest first and then captured. Each image is saved, then disposed,
 * before its item is yielded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Interop;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.WindowSeekers;

namespace TordaLor.UI.Providers
{
    internal sealed class WindowScreenshotReportProvider : IExceptionReportItemProvider
    {
        private readonly IWindowSeeker windowSeeker;

        public WindowScreenshotReportProvider(IWindowSeeker windowSeeker)
        {
            this.windowSeeker = windowSeeker;
        }

        /// <summary>
        /// This is an iterator, so nothing is refreshed, captured or written until the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo directoryInfo)
        {
            // Refresh first so Windows reflects the current window state rather than an older
            // list.
            windowSeeker.Refresh();
            var myWindows = windowSeeker.Windows
                .Where(x => x.ProcessId == Environment.ProcessId)
                .ToArray()
                .Where(x => !string.IsNullOrEmpty(x.Title))
                .Select(
                    x =>
                    {
                        var area = x.WindowBounds.Size.Area();
                        // Hidden or minimized (iconic) windows are excluded from capture.
                        var screenshotable = x.IsVisible && x.IsIconic == false;
                        return (Window: x, Area: area, CanScreenshot: screenshotable);
                    })
                .Where(x => x.CanScreenshot && x.Area > 100)
                .OrderBy(x => x.Area)
                .ToArray()
                .SelectSafe(x => (x.Window, Screenshot: UnsafeNative.GetWindowImageViaCopyFromScreen(x.Window.Handle, Rectangle.Empty)));
            
            foreach (var item in myWindows)
            {
                // Splitting on invalid file-name characters and joining with underscores replaces
                // each such character, e.g. "a/b:c" becomes "a_b_c".
                var safeTitle = string.Join("_", item.Window.Title.Split(Path.GetInvalidFileNameChars()));
                // Adding the pixel size and the hex handle keeps the file names distinct for
                // windows that share a title.
                var filePath = Path.Combine(directoryInfo.FullName, $"{safeTitle}_{item.Screenshot.Width}x{item.Screenshot.Height}__0x{item.Window.Handle.ToHexadecimal()}.png");
                item.Screenshot.Save(filePath);
                item.Screenshot.Dispose();

                yield return new ExceptionReportItem
                {
                    Description = "Custom screenshot for window: " + item.Window.Title,
                    Attachment = new FileInfo(filePath),
                    Attached = true,
                };
            }
        }
    }
}
