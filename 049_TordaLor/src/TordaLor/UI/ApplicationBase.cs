using System;
using System.Windows;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;
using TordaLor.UI.Providers;
using Unity;

namespace TordaLor.UI;

/// <summary>
/// Start of a desktop program: parses the command line, lets only one instance run, creates the
/// container with the core registrations, attaches crash reporting and shows the main window.
/// </summary>
public abstract class ApplicationBase : Application
{
    private static readonly IFluentLog Log = typeof(ApplicationBase).PrepareLogger();

    private ApplicationLifetime lifetime;
    private SingleInstanceGuard singleInstanceGuard;

    protected ApplicationBase()
    {
        ShutdownMode = ShutdownMode.OnMainWindowClose;
    }

    public IUnityContainer Container { get; private set; }

    public IAppArguments AppArguments { get; private set; }

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var arguments = Modularity.AppArguments.Instance;
        arguments.Parse(null, e.Args);
        AppArguments = arguments;
        Log.Info($"Starting {arguments.AppTitle}, arguments: {string.Join(" ", e.Args)}, data directory: {arguments.AppDataDirectory}");

        lifetime = new ApplicationLifetime(this, arguments);
        singleInstanceGuard = new SingleInstanceGuard(GetMutexId(arguments), this, lifetime);
        if (!singleInstanceGuard.IsFirstInstance)
        {
            Log.Warn($"Another instance of {arguments.AppName} is running, exiting");
            Shutdown(0);
            return;
        }

        lifetime.TrackRun();

        Container = new UnityContainer();
        Container
            .RegisterInstance<Application>(this)
            .RegisterInstance<IAppArguments>(arguments)
            .RegisterInstance<IApplicationAccessor>(lifetime)
            .RegisterInstance<ISingleInstanceValidationHelper>(singleInstanceGuard);
        Container.AddExtension(new CommonRegistrations());
        Container.AddExtension(new WpfCommonRegistrations());
        RegisterParts(Container);

        var exceptionReporter = Container.Resolve<IExceptionReportingService>();
        exceptionReporter.AddExceptionReportItemProvider(new RecentFilesReportProvider(arguments));

        var mainWindow = CreateMainWindow();
        MainWindow = mainWindow;
        mainWindow.Show();
        lifetime.ReportIsLoaded();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        Log.Info($"Application exits with code {e.ApplicationExitCode}");
        Container?.Dispose();
        singleInstanceGuard?.Dispose();
        base.OnExit(e);
    }

    /// <summary>
    /// Registrations of the program's own parts, after the core ones.
    /// </summary>
    protected virtual void RegisterParts(IUnityContainer container)
    {
    }

    protected virtual Window CreateMainWindow()
    {
        return new FastMetroWindow
        {
            Title = AppArguments.AppTitle,
            Width = 1024,
            Height = 768,
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
        };
    }

    /// <summary>
    /// One mutex per program and data folder, so a debug instance runs beside a normal one.
    /// </summary>
    private static string GetMutexId(IAppArguments arguments)
    {
        return $"{arguments.AppName}-{arguments.AppDataDirectory.ToLowerInvariant().Replace('\\', '_').Replace('/', '_').Replace(':', '_')}";
    }
}
