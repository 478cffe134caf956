using LorraLia.UI.Prism;
using Unity;

namespace LorraLia.UI;

public partial class App
{
    /// <summary>
    /// The parts' own registrations (LorraLiaStartRegistrations), after the core ones.
    /// </summary>
    protected override void RegisterParts(IUnityContainer container)
    {
        container.AddExtension(new LorraLiaStartRegistrations(TordaLor.Modularity.AppArguments.Instance.Arguments));
    }
}
