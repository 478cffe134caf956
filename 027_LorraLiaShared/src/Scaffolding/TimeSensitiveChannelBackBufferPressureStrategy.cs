/*
 * Strategies for back buffer pressure, None or KeepLatest, numbered implicitly from zero.
 */
namespace LorraLia.Shared.Scaffolding;

public enum TimeSensitiveChannelBackBufferPressureStrategy
{
    None,
    KeepLatest,
}
