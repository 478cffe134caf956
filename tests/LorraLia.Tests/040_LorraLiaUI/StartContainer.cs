using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Services;
using LorraLia.UI.Prism;
using Unity;

namespace LorraLia.Tests.UI;

/// <summary>
/// The container as ApplicationBase builds it, less the WPF side (049 WpfCommonRegistrations), which does not run
/// here: the parsed arguments, the application (a stand-in for its WPF-bound lifetime), the core registrations, then the program's own start registrations.
/// </summary>
public static class StartContainer
{
    public static UnityContainer Create(params string[] args)
    {
        var arguments = new AppArguments();
        arguments.Parse("LorraLia", args);
        var container = new UnityContainer();
        container.RegisterInstance<IAppArguments>(arguments);
        container.RegisterInstance<IApplicationAccessor>(new TestApplicationAccessor());
        container.AddExtension(new CommonRegistrations());
        container.AddExtension(new LorraLiaStartRegistrations(args));
        return container;
    }
}
