using Unity.Resolution;

namespace TordaLor.Prism;

internal static class DependencyOverrideExtensions
{
    /// <summary>
    /// Overrides the dependency of type T with the value, as new DependencyOverride&lt;T&gt;(value) does.
    /// </summary>
    public static DependencyOverride<T> ToDependencyOverride<T>(this T value)
    {
        return new DependencyOverride<T>(value);
    }
}
