namespace LorraLia.DefaultAuras.Triggers.Timer;

/// <summary>
/// Timer interval split into the parts the timer view shows.
/// </summary>
public sealed record TimerStatus
{
    public int Minutes { get; init; }

    public int Seconds { get; init; }

    public int Milliseconds { get; init; }
}
