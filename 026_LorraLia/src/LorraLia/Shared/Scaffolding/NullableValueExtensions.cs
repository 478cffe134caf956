namespace LorraLia.Shared.Scaffolding;

public static class NullableValueExtensions
{
    /// <summary>
    /// The value as text, or nullValue when there is none.
    /// </summary>
    public static string ToStringSafe<T>(this T? value, string nullValue) where T : struct
    {
        return value.HasValue ? value.Value.ToString() : nullValue;
    }
}
