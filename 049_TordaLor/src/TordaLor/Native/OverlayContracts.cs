using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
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
/// A borderless, topmost window without a taskbar button that holds one overlay: it shows the overlay view model of its
/// data context (through the view model's data template) at the view model's bounds, and a move or resize of the window
/// is written back to them. It is not a layered (AllowsTransparency) window: the web view that shows an overlay's body is
/// a hosted native window, which a layered WPF window does not draw.
/// </summary>
public class OverlayWindowView : Window
{
    public OverlayWindowView()
    {
        WindowStyle = WindowStyle.None;
        Background = Brushes.Transparent;
        Topmost = true;
        ShowInTaskbar = false;
        ShowActivated = false;
        ResizeMode = ResizeMode.CanResizeWithGrip;
        SetBinding(ContentProperty, nameof(OverlayContentControl.Content));
        SetBinding(LeftProperty, new Binding("Content.X") { Mode = BindingMode.TwoWay });
        SetBinding(TopProperty, new Binding("Content.Y") { Mode = BindingMode.TwoWay });
        SetBinding(WidthProperty, new Binding("Content.Width") { Mode = BindingMode.TwoWay });
        SetBinding(HeightProperty, new Binding("Content.Height") { Mode = BindingMode.TwoWay });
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
