/*
 * Describes a nullable active flag via ToStringSafe, passing "Loading" as its fallback text.
 */
namespace LorraLia.Shared.Scaffolding;

public static class NullableExtensions
{
    public static string ToAuraStateDescription(this bool? isActive)
    {
        return isActive.ToStringSafe("Loading");
    }
}
