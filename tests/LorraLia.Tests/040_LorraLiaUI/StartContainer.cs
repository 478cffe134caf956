using System;
using System.IO;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Services;
using LorraLia.UI.Prism;
using Unity;
using Xunit;

// The start parses the shared AppArguments.Instance, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorraLia.Tests.UI;

/// <summary>
/// The container as ApplicationBase builds it, less the WPF side (049 WpfCommonRegistrations), which does not run
/// here: the parsed arguments, the application (a stand-in for its WPF-bound lifetime), the core registrations, then the program's own start registrations.
/// </summary>
public static class StartContainer
{
    public static UnityContainer Create(params string[] args)
    {
        // Without arguments, a test gets an empty data folder of its own, not the user's.
        if (args.Length == 0)
        {
            args = new[] { "--appDataDirectory", Path.Combine(Path.GetTempPath(), "LorraLiaTests", Guid.NewGuid().ToString("N")) };
        }

        // ApplicationBase parses the shared instance, which 010's EyeControlsRegistrations hands out again.
        var arguments = AppArguments.Instance;
        arguments.Parse("LorraLia", args);
        var container = new UnityContainer();
        container.RegisterInstance<IAppArguments>(arguments);
        container.RegisterInstance<IApplicationAccessor>(new TestApplicationAccessor());
        container.AddExtension(new CommonRegistrations());
        container.AddExtension(new LorraLiaStartRegistrations(args));
        return container;
    }
}
