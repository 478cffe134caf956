/*
 * Captures screenshots of this process's own visible windows, saves each as a PNG in the report
 * folder and yields one report item per saved image. Prepare is an iterator, so the seeker
 * refresh, the captures and the file writes all run only as the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.WindowSeekers;

namespace TordaLor.UI.Providers;

internal sealed class WindowScreenshotProvider : IExceptionReportItemProvider
{
    private readonly IWindowSeeker windowSeeker;

    public WindowScreenshotProvider(IWindowSeeker windowSeeker)
    {
        this.windowSeeker = windowSeeker;
    }

    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo targetFolder)
    {
        windowSeeker.Refresh();
        // Keeps titled windows of this process that are visible, not minimized and larger than 100
        // in area, ordered smallest first.
        var windows = windowSeeker.Windows
            .Where(x => x.ProcessId == Environment.ProcessId)
            .ToArray()
            .Where(x => !string.IsNullOrEmpty(x.Title))
            .Select(x => new
            {
                Window = x,
                Area = x.WindowBounds.Size.Area(),
                CanScreenshot = x.IsVisible && !x.IsIconic
            })
            .Where(x => x.CanScreenshot)
            .Where(x => x.Area > 100)
            .OrderBy(x => x.Area)
            .ToArray();

        var toSave = windows.SelectSafe(x => new
        {
            x.Window,
            Screenshot = UnsafeNative.GetWindowImageViaCopyFromScreen(x.Window.Handle, Rectangle.Empty)
        });
        foreach (var pair in toSave)
        {
            // Splitting on invalid file-name characters and joining with underscores replaces each
            // one, so "a/b" becomes "a_b".
            var safeTitle = string.Join("_", pair.Window.Title.Split(Path.GetInvalidFileNameChars()));
            // Width, height and hex handle in the name keep windows with equal titles from
            // overwriting each other's file.
            var savePath = Path.Combine(targetFolder.FullName, $"Screenshot_{safeTitle}_{pair.Screenshot.Width}_{pair.Screenshot.Height}_{pair.Window.Handle.ToHexadecimal()}.png");
            pair.Screenshot.Save(savePath);
            // The bitmap is released right after saving; only the file path is carried on in the
            // report item.
            pair.Screenshot.Dispose();

            yield return new ExceptionReportItem
            {
                Description = $"Screenshot of `{pair.Window.Title}",
                Attachment = new FileInfo(savePath),
                Attached = true
            };
        }
    }
}
