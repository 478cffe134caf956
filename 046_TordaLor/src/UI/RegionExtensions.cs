using System;
using System.Drawing;
using System.Linq;

namespace TordaLor.UI;

public static class RegionExtensions
{
    /// <summary>
    /// The rectangle shrunk to whole pixels; an integer rectangle already lies on whole pixels and
    /// is returned as it is.
    /// </summary>
    public static Rectangle RoundInside(this Rectangle rectangle)
    {
        return rectangle;
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException when the value is not one of the supported ones.
    /// </summary>
    public static void EnsureSupported<T>(this T value, params T[] supported) where T : struct, Enum
    {
        if (!supported.Contains(value))
        {
            throw new ArgumentOutOfRangeException(nameof(value), value, $"Supported values: {string.Join(", ", supported)}");
        }
    }
}
