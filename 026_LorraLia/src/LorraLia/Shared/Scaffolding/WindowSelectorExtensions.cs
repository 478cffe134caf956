/*
 * Looks up a window for a match expression. FindWindow yields null for a null expression or a
 * failed TryFindWindow, and GetWindow turns that null into an InvalidOperationException naming the
 * expression.
 */
using LorraLia.Shared.Services;
using TordaLor.Native;

namespace LorraLia.Shared.Scaffolding;

public static class WindowSelectorExtensions
{
    public static IWindowHandle FindWindow(this IWindowSelector windowSelector, WindowMatchExpression? windowMatchExpression)
    {
        if (windowMatchExpression == null)
        {
            return null;
        }
        return windowSelector.TryFindWindow(windowMatchExpression, out var result) ? result : default;
    }
    
    public static IWindowHandle GetWindow(this IWindowSelector windowSelector, WindowMatchExpression? windowMatchExpression)
    {
        var result = windowSelector.FindWindow(windowMatchExpression);
        if (result == null)
        {
            throw new InvalidOperationException("No window found for expression " + windowMatchExpression);
        }

        return result;
    }
}
