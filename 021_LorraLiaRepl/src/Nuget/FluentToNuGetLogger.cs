using NuGet.Common;
using TordaLor.Logging;

namespace LorraLia.Repl.Nuget;

/// <summary>
/// Hands NuGet's log messages on to the engine's log at the matching level.
/// </summary>
internal sealed class FluentToNuGetLogger : LoggerBase
{
    private readonly IFluentLog log;

    public FluentToNuGetLogger(IFluentLog log)
    {
        this.log = log;
    }

    public override void Log(ILogMessage message)
    {
        switch (message.Level)
        {
            case LogLevel.Error:
                log.Error(message.Message);
                break;
            case LogLevel.Warning:
                log.Warn(message.Message);
                break;
            case LogLevel.Information or LogLevel.Minimal:
                log.Info(message.Message);
                break;
            default:
                log.Debug(message.Message);
                break;
        }
    }

    public override Task LogAsync(ILogMessage message)
    {
        Log(message);
        return Task.CompletedTask;
    }
}
