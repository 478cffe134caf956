using LorraLia.Repl;
using TordaLor.Prism;
using Unity;

namespace LorraLia.Scripting.Services;

/// <summary>
/// The program's script factory: scripts come from the engine's factory (021's AuraScript) with the visitors
/// added here; the start registers it as the one IAuraScriptFactory.
/// </summary>
public sealed class AuraScriptFactory : AuraScriptFactoryBase
{
    public AuraScriptFactory(IUnityContainer container, IFactory<IAuraScript, AuraScriptArgs> scriptFactory) : base(container, scriptFactory)
    {
    }
}
