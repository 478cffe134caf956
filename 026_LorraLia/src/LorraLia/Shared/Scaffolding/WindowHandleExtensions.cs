/*
 * Builds a window match expression from a window handle's title, class name, process name and
 * handle text. It returns null when the handle is null, zero or reports itself invalid, and the
 * null check comes first so no property is read on a null handle.
 */
using LorraLia.Shared.Services;
using TordaLor.Native;

namespace LorraLia.Shared.Scaffolding;

public static class WindowHandleExtensions
{
    public static WindowMatchExpression? ToWindowMatchExpressionOrDefault(this IWindowHandle windowHandle)
    {
        if (windowHandle == default || new IntPtr(windowHandle.Handle) == IntPtr.Zero || !windowHandle.IsValid)
        {
            return default;
        }
        
        var windowMatchParams = new WindowMatchParams(
            windowHandle.Title,
            windowHandle.ClassName,
            windowHandle.ProcessName,
            windowHandle.Handle.ToString());
        var windowMatchExpression = new WindowMatchExpression(windowMatchParams);

        return windowMatchExpression;
    }
}
