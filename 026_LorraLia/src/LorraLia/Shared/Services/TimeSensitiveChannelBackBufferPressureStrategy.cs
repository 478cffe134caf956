/*
 * Names the back-buffer pressure modes a channel can be set to; None is the zero default.
 */
namespace LorraLia.Shared.Services;

public enum TimeSensitiveChannelBackBufferPressureStrategy
{
    None = 0,
    KeepLatest = 1,
}
