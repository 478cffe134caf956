/*
 * Converts a value through the repository to TDst, returning default(TDst) when TryConvert reports
 * failure.
 */
using LorraLia.Shared.Services;

namespace LorraLia.Shared.Scaffolding;

public static class BindingValueConverterRepositoryExtensions
{
    public static TDst ConvertOrDefault<TDst>(this IBindingValueConverterRepository converter, object src)
    {
        if (!converter.TryConvert(src, typeof(TDst), out var result))
        {
            return default;
        }

        return (TDst)result;
    }
}
