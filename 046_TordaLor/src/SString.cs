using System;
using System.Globalization;

namespace TordaLor;

/// <summary>
/// Short texts for values shown to the user.
/// </summary>
public static class SString
{
    /// <summary>
    /// A duration in its largest whole unit, e.g. "350ms", "2.5s", "4.0m", "1.5h", "3.0d"; negative durations are
    /// shown by their length.
    /// </summary>
    public static string HumanizeDuration(TimeSpan duration)
    {
        var value = duration.Duration();
        return value.TotalSeconds < 1 ? string.Format(CultureInfo.InvariantCulture, "{0:F0}ms", value.TotalMilliseconds)
            : value.TotalMinutes < 1 ? string.Format(CultureInfo.InvariantCulture, "{0:F1}s", value.TotalSeconds)
            : value.TotalHours < 1 ? string.Format(CultureInfo.InvariantCulture, "{0:F1}m", value.TotalMinutes)
            : value.TotalDays < 1 ? string.Format(CultureInfo.InvariantCulture, "{0:F1}h", value.TotalHours)
            : string.Format(CultureInfo.InvariantCulture, "{0:F1}d", value.TotalDays);
    }
}
