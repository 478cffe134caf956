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
        // WPF's types are only touched on Windows, so the components that ask for their window also render elsewhere.
        BlazorWindow = OperatingSystem.IsWindows() ? FindHostWindow() : null;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static IBlazorWindow FindHostWindow()
    {
        var window = BlazorUtilities.Host is DependencyObject host ? Window.GetWindow(host) : null;
        return window == null ? null : new HostWindow(window);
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
