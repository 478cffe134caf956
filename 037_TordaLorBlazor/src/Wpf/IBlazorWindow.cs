using System;

namespace TordaLor.Blazor.Wpf;

/// <summary>
/// A window that hosts Blazor content; the components shown in it read its title and visibility.
/// </summary>
public interface IBlazorWindow
{
    string Title { get; set; }

    bool Visible { get; }

    /// <summary>
    /// Raised when the window is shown or hidden.
    /// </summary>
    event EventHandler VisibleChanged;
}

/// <summary>
/// Gives a component access to the window it is shown in.
/// </summary>
public interface IBlazorWindowController
{
    string Title { get; set; }

    IBlazorWindow BlazorWindow { get; }
}
