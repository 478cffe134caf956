using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace TordaLor.Native;

/// <summary>
/// The view model shown in an overlay window.
/// </summary>
public partial interface IOverlayViewModel : INotifyPropertyChanged
{
}

/// <summary>
/// The overlay windows of the program over the target window.
/// </summary>
public interface IOverlayWindowController : INotifyPropertyChanged
{
    bool IsEnabled { get; }

    bool IsVisible { get; }

    bool ShowWireframes { get; }

    IWindowHandle LastActiveWindow { get; }

    IOverlayViewModel[] GetChildren();

    void ActivateLastActiveWindow();

    /// <summary>
    /// Shows the view model in an overlay window until the returned handle is disposed.
    /// </summary>
    IDisposable RegisterChild(IOverlayViewModel viewModel);
}

/// <summary>
/// Brings something to the foreground.
/// </summary>
public interface IActivationController
{
    void Activate();
}

/// <summary>
/// Shows or minimizes a window.
/// </summary>
public interface IWindowViewController
{
    void Show();

    void Minimize();
}

/// <summary>
/// A borderless, transparent, topmost window without a taskbar button that holds one overlay.
/// </summary>
public class OverlayWindowView : Window
{
    public OverlayWindowView()
    {
        WindowStyle = WindowStyle.None;
        AllowsTransparency = true;
        Background = Brushes.Transparent;
        Topmost = true;
        ShowInTaskbar = false;
        ShowActivated = false;
    }
}

/// <summary>
/// Data context of an overlay window: the overlay it shows.
/// </summary>
public sealed class OverlayContentControl
{
    public OverlayContentControl(IOverlayViewModel content)
    {
        Content = content;
    }

    public IOverlayViewModel Content { get; }
}

/// <summary>
/// Data context of an overlay window: the overlay it shows.
/// </summary>
public sealed class OverlayWindowContainer
{
    public OverlayWindowContainer(IOverlayViewModel content)
    {
        Content = content;
    }

    public IOverlayViewModel Content { get; }
}
