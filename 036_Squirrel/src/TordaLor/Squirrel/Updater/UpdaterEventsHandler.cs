/*
 * Reads Squirrel lifecycle command-line arguments and runs the matching install, update, obsolete,
 * uninstall or first-run callback. After a version-carrying event has been handled, the process
 * exits. The constructor stores its dependencies and then starts the event handling.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.Services;
using Squirrel;
using Version = System.Version;

namespace TordaLor.Squirrel.Updater
{
    internal sealed partial class UpdaterEventsHandler : ISquirrelEventsHandler
    {
        private static readonly IFluentLog Log = typeof(UpdaterEventsHandler).PrepareLogger();
        private readonly IApplicationAccessor applicationAccessor;
        private readonly IAppArguments appArguments;

        public UpdaterEventsHandler(IApplicationAccessor applicationAccessor, IAppArguments appArguments)
        {
            this.applicationAccessor = applicationAccessor;
            this.appArguments = appArguments;
            HandleSquirrelAppEvents();
        }

        private void LogSquirrelAppEvents()
        {
            Log.Debug("HandleUninstallerArgs with arguments: ");
        }

        private static void HandleEventMethod(Action<Version>? onInitialInstall = null, Action<Version>? onAppUpdate = null, Action<Version>? onAppObsoleted = null, Action<Version>? onAppUninstall = null, Action? onFirstRun = null, string[]? args = null)
        {
            // Stands in for any callback left null, so every dictionary entry can be invoked.
            Action<Version> noOp = v => { };

            // When no arguments are passed in, the process command line is used, with its first
            // element skipped.
            args ??= Environment.GetCommandLineArgs().Skip(1).ToArray();

            if (args.Length == 0)
            {
                return;
            }

            // Lookups ignore case, so "--SQUIRREL-INSTALL" matches, while the first-run check
            // below compares exactly.
            var squirrelArgToAction = new Dictionary<string, Action<Version>>(StringComparer.OrdinalIgnoreCase)
            {
                { "--squirrel-install", onInitialInstall ?? noOp },
                { "--squirrel-updated", onAppUpdate ?? noOp },
                { "--squirrel-obsolete", onAppObsoleted ?? noOp },
                { "--squirrel-uninstall", onAppUninstall ?? noOp }
            };

            // First run is checked before the argument count, so it fires even with extra
            // arguments and does not exit the process.
            if (args[0] == "--squirrel-firstrun")
            {
                onFirstRun ??= () => { };
                onFirstRun();
                return;
            }

            // Version events need exactly two arguments, for example {"--squirrel-updated",
            // "1.2.3"}, which calls onAppUpdate with version 1.2.3.
            if (args.Length != 2)
            {
                return;
            }

            if (!squirrelArgToAction.ContainsKey(args[0]))
            {
                return;
            }

            // This parse is outside the try, so anything it throws reaches the caller instead of
            // the logging and exit path.
            var version = args[1].ToSemanticVersion().Version;
            try
            {
                squirrelArgToAction[args[0]](version);

                // Under a unit test runner the process is left running, so tests can check that
                // the callbacks ran.
                if (!Splat.ModeDetector.InUnitTestRunner())
                {
                    Environment.Exit(0);
                }
            }
            catch (Exception e)
            {
                Log.Error("Error handling squirrel arguments", e);
                if (!Splat.ModeDetector.InUnitTestRunner())
                {
                    Environment.Exit(-1);
                }
            }
        }
    }
}
