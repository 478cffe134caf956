namespace LorraLia.Loader.Shared.Scaffolding;

/// <summary>
/// Declares no members, so it adds no extension methods for callers to use.
/// </summary>
public static class GrpcExtensions
{
}
