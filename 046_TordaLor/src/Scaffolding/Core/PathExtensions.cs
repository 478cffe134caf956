namespace TordaLor.Scaffolding;

public static class PathExtensions
{
    /// <summary>
    /// Whether both paths point at the same place (see PathUtils.IsSamePath).
    /// </summary>
    public static bool IsSamePath(this string first, string second) => PathUtils.IsSamePath(first, second);
}
