/*
 * Maps between WPF's WindowState and the application's UI.WindowState, member to member for
 * Normal, Minimized and Maximized. Any other value, such as an out-of-range integer cast to the
 * enum, throws ArgumentOutOfRangeException. Adding a member to either enum therefore needs a new
 * case in both switches.
 */
using System.Windows;

namespace LorraLia.Shared.Scaffolding;

public static class WindowStateExtensions
{
    public static UI.WindowState ToWindowState(this WindowState state)
    {
        switch (state)
        {
            case WindowState.Normal:
                return UI.WindowState.Normal;
            case WindowState.Minimized:
                return UI.WindowState.Minimized;
            case WindowState.Maximized:
                return UI.WindowState.Maximized;
            default:
                throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }
    }
    
    public static WindowState ToWpfWindowState(this UI.WindowState state)
    {
        switch (state)
        {
            case UI.WindowState.Normal:
                return WindowState.Normal;
            case UI.WindowState.Minimized:
                return WindowState.Minimized;
            case UI.WindowState.Maximized:
                return WindowState.Maximized;
            default:
                throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }
    }
}
