using System;

namespace TordaLor.Modularity;

internal static class GuardExtensions
{
    public static T ArgumentNotNull<T>(this T value, string argumentName)
    {
        if (value == null)
        {
            throw new ArgumentNullException(argumentName);
        }

        return value;
    }
}
