using TordaLor.Modularity;
using TordaLor.Prism;
using LorraLia.UI.Prism;
using Unity;
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using TordaLor.Services;

namespace LorraLia.Tests.UI;

/// <summary>
/// The container as ApplicationBase builds it, less the WPF side (049 WpfCommonRegistrations), which does not run
/// here: the parsed arguments, the application accessor, the core registrations, then the program's own start
/// registrations. ApplicationBase registers its WPF lifetime object as IApplicationAccessor; here it is TestApplication.
/// </summary>
public static class StartContainer
{
    public static UnityContainer Create(params string[] args)
    {
        var arguments = new AppArguments();
        arguments.Parse("LorraLia", args);
        var container = new UnityContainer();
        container.RegisterInstance<IAppArguments>(arguments);
        container.RegisterInstance<IApplicationAccessor>(new TestApplication(arguments.AppName));
        container.AddExtension(new CommonRegistrations());
        container.AddExtension(new LorraLiaStartRegistrations(args));
        return container;
    }
}

/// <summary>
/// The application as the tests' container gives it: loaded, never exiting.
/// </summary>
public sealed class TestApplication(string applicationName) : IApplicationAccessor
{
    public event PropertyChangedEventHandler PropertyChanged;

    public string ApplicationName => applicationName;

    public bool IsLoaded => true;

    public bool IsExiting => false;

    public bool LastExitWasGraceful => true;

    public bool LastLoadWasSuccessful => true;

    public IObservable<int> WhenExit => Observable.Never<int>();

    public IObservable<int> WhenTerminate => Observable.Never<int>();

    public void ReportIsLoaded()
    {
    }

    public void Exit() => throw new NotSupportedException("Tests don't exit");

    public void Terminate(int exitCode) => throw new NotSupportedException("Tests don't exit");
}
