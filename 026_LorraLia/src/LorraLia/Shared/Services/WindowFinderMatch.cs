namespace LorraLia.Shared.Services;

/// <summary>
/// The window picked through IWindowFinderService.
/// </summary>
public sealed record WindowFinderMatch;
