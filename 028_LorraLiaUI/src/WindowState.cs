/*
 * Window states with fixed values 0 to 2; Normal is zero, so default.
 */
namespace LorraLia.UI;

public enum WindowState
{
    Normal = 0,
    Minimized = 1,
    Maximized = 2
}
