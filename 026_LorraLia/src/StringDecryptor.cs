using System;

/// <summary>
/// The string table that MessageSubscriptionTriggerBase (log texts) and WindowMatchParams (match patterns) read by
/// number is not in this part: every lookup throws.
/// </summary>
internal static class StringDecryptor
{
    public static string kuxiidrrjp(int id) => throw new NotSupportedException($"String table entry {id} is not available");
}
