/*
 * Converts duration text to and from TimeSpan for an automation time-to-live. Parse accepts a
 * number with an optional case-insensitive ms, s, m or h suffix and reads a bare number as
 * milliseconds. Format writes the value in the largest whole unit using the same syntax, so its
 * output parses again.
 */
using System;
using System.Globalization;

namespace LorraLia.UI.Core;

public static class AutomationTimeToLiveParser
{
    public static TimeSpan? Parse(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        var text = value.Trim();
        // The ms suffix must be tried before s. "1500ms" also ends in s, and stripping only that
        // letter leaves "1500m", which does not parse, so the text would fall through to
        // ParseNumber and throw.
        if (TryParseWithSuffix(text, "ms", number => TimeSpan.FromMilliseconds(number), out var result) ||
            TryParseWithSuffix(text, "s", number => TimeSpan.FromSeconds(number), out result) ||
            TryParseWithSuffix(text, "m", number => TimeSpan.FromMinutes(number), out result) ||
            TryParseWithSuffix(text, "h", number => TimeSpan.FromHours(number), out result))
        {
            return result;
        }

        // No suffix matched, so the value is taken as milliseconds: "5000" gives 5 seconds.
        // Negative or unparsable text throws here.
        return TimeSpan.FromMilliseconds(ParseNumber(text));
    }

    public static TimeSpan? ParseOrThrow(string value, string parameterName)
    {
        try
        {
            return Parse(value);
        }
        catch (Exception e)
        {
            throw new ArgumentException($"Could not parse {parameterName} value '{value}'", parameterName, e);
        }
    }

    public static string Format(TimeSpan value)
    {
        // Units are checked from largest down: 7200000 ms gives "2h", 90000 ms gives "90s", and
        // zero gives "0h". Any fraction below a millisecond is cut off by the int cast.
        if (value.TotalMilliseconds % 3600000d == 0)
        {
            return ((int) value.TotalHours).ToString(CultureInfo.InvariantCulture) + "h";
        }

        if (value.TotalMilliseconds % 60000d == 0)
        {
            return ((int) value.TotalMinutes).ToString(CultureInfo.InvariantCulture) + "m";
        }

        if (value.TotalMilliseconds % 1000d == 0)
        {
            return ((int) value.TotalSeconds).ToString(CultureInfo.InvariantCulture) + "s";
        }

        return ((int) value.TotalMilliseconds).ToString(CultureInfo.InvariantCulture) + "ms";
    }

    private static bool TryParseWithSuffix(string text, string suffix, Func<double, TimeSpan> factory, out TimeSpan result)
    {
        if (text.EndsWith(suffix, StringComparison.OrdinalIgnoreCase) &&
            double.TryParse(text[..^suffix.Length], NumberStyles.Float, CultureInfo.InvariantCulture, out var number) &&
            number >= 0)
        {
            result = factory(number);
            return true;
        }

        result = default;
        return false;
    }

    private static double ParseNumber(string text)
    {
        if (double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var result) && result >= 0)
        {
            return result;
        }

        throw new ArgumentException($"Invalid duration '{text}'", nameof(text));
    }
}
