using System;
using System.ComponentModel;
using System.Reactive.Linq;
using TordaLor.Services;

namespace LorraLia.Tests.UI;

/// <summary>
/// The running application as ApplicationBase hands it to the container (its ApplicationLifetime is WPF-bound):
/// loaded, not exiting; Exit and Terminate do nothing.
/// </summary>
public sealed class TestApplicationAccessor : IApplicationAccessor
{
    public event PropertyChangedEventHandler PropertyChanged;

    public string ApplicationName => "LorraLia";

    public bool IsLoaded => true;

    public bool IsExiting => false;

    public bool LastExitWasGraceful => true;

    public bool LastLoadWasSuccessful => true;

    public IObservable<int> WhenExit => Observable.Never<int>();

    public IObservable<int> WhenTerminate => Observable.Never<int>();

    public void ReportIsLoaded()
    {
    }

    public void Exit()
    {
    }

    public void Terminate(int exitCode)
    {
    }
}
