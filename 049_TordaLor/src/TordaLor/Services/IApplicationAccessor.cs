using System;
using System.ComponentModel;

namespace TordaLor.Services;

/// <summary>
/// The running application as the rest of the program sees it: its load and exit state, and the
/// ways to end it (Exit closes it normally, Terminate ends the process at once).
/// </summary>
public interface IApplicationAccessor : INotifyPropertyChanged
{
    string ApplicationName { get; }

    bool IsLoaded { get; }

    bool IsExiting { get; }

    /// <summary>
    /// False when the previous run ended without a normal exit.
    /// </summary>
    bool LastExitWasGraceful { get; }

    /// <summary>
    /// False when the previous run ended before it reported itself loaded.
    /// </summary>
    bool LastLoadWasSuccessful { get; }

    /// <summary>
    /// The exit code, once the application exits normally.
    /// </summary>
    IObservable<int> WhenExit { get; }

    /// <summary>
    /// The exit code, right before the process is terminated.
    /// </summary>
    IObservable<int> WhenTerminate { get; }

    void ReportIsLoaded();

    void Exit();

    void Terminate(int exitCode);
}
