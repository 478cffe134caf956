using System;

namespace LorraLia.Web.Data.Services;

internal static class DateTimeExtensions
{
    /// <summary>
    /// Local times are converted to UTC; unspecified times are taken as UTC already.
    /// </summary>
    public static DateTime AsUniversalTime(this DateTime value)
    {
        return value.Kind switch
        {
            DateTimeKind.Local => value.ToUniversalTime(),
            DateTimeKind.Unspecified => DateTime.SpecifyKind(value, DateTimeKind.Utc),
            _ => value,
        };
    }
}
