using System;
using System.Windows;

namespace TordaLor.Blazor.Wpf;

/// <summary>
/// The window of the control that hosts the Blazor content (BlazorUtilities.Host, set by BlazorContentControl):
/// the title a component sets is the window's.
/// </summary>
public sealed class BlazorWindowController : IBlazorWindowController
{
    public BlazorWindowController()
    {
        // Without a host (no WPF control shows the content) there is no window, and no WPF type is touched.
        BlazorWindow = BlazorUtilities.Host == null ? null : FindWindow(BlazorUtilities.Host);
    }

    public IBlazorWindow BlazorWindow { get; }

    public string Title
    {
        get => BlazorWindow?.Title;
        set
        {
            if (BlazorWindow != null)
            {
                BlazorWindow.Title = value;
            }
        }
    }

    private static IBlazorWindow FindWindow(object host)
    {
        var window = host is DependencyObject element ? Window.GetWindow(element) : null;
        return window == null ? null : new HostWindow(window);
    }

    private sealed class HostWindow : IBlazorWindow
    {
        private readonly Window window;

        public HostWindow(Window window)
        {
            this.window = window;
            window.IsVisibleChanged += (_, _) => VisibleChanged?.Invoke(this, EventArgs.Empty);
        }

        public string Title
        {
            get => window.Title;
            set => window.Title = value;
        }

        public bool Visible => window.IsVisible;

        public event EventHandler VisibleChanged;
    }
}
