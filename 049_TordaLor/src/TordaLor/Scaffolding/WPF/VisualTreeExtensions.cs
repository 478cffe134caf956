using System.Windows;
using System.Windows.Media;

namespace TordaLor.Scaffolding;

public static class VisualTreeExtensions
{
    /// <summary>
    /// The nearest ancestor of type T in the visual tree, or null.
    /// </summary>
    public static T FindVisualAncestor<T>(this DependencyObject element) where T : DependencyObject
    {
        var current = element == null ? null : VisualTreeHelper.GetParent(element);
        while (current != null && current is not T)
        {
            current = VisualTreeHelper.GetParent(current);
        }

        return current as T;
    }
}
