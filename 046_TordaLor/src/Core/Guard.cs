using System;

namespace TordaLor;

/// <summary>
/// Argument checks that throw at the call site's boundary.
/// </summary>
public static class Guard
{
    public static void ArgumentNotNull(object argumentValue, string argumentName)
    {
        if (argumentValue == null)
        {
            throw new ArgumentNullException(argumentName);
        }
    }

    public static void ArgumentNotNullOrEmpty(string argumentValue, string argumentName)
    {
        if (argumentValue == null)
        {
            throw new ArgumentNullException(argumentName);
        }

        if (argumentValue.Length == 0)
        {
            throw new ArgumentException("The provided string argument must not be empty.", argumentName);
        }
    }

    public static void ArgumentNotNullOrWhitespace(string argumentValue, string argumentName)
    {
        ArgumentNotNullOrEmpty(argumentValue, argumentName);
        if (string.IsNullOrWhiteSpace(argumentValue))
        {
            throw new ArgumentException("The provided string argument must not be whitespace.", argumentName);
        }
    }
}
