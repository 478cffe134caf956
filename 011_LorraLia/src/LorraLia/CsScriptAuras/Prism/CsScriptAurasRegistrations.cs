using LorraLia.CsScriptAuras.Actions.CsharpScript;
using LorraLia.CsScriptAuras.Actions.ExecuteScript;
using LorraLia.CsScriptAuras.Overlays.CsharpOverlay;
using LorraLia.CsScriptAuras.Scripting;
using LorraLia.CsScriptAuras.Services;
using LorraLia.CsScriptAuras.Triggers.CsharpScript;
using LorraLia.CsScriptAuras.Triggers.ExecuteScript;
using LorraLia.Scripting.Api;
using LorraLia.Scripting.Services;
using LorraLia.Shared.Services;
using Unity;
using Unity.Extension;

namespace LorraLia.CsScriptAuras.Prism;

/// <summary>
/// The C# script auras: the script factory, project serializer and scripting APIs the project-based scripts run
/// with (the APIs are made per script run, over its context), the legacy script compiler and source builder,
/// and the script triggers, actions and overlay, registered with the aura registrator so saved auras create them.
/// </summary>
public sealed class CsScriptAurasRegistrations : UnityContainerExtension
{
    protected override void Initialize()
    {
        Container
            .RegisterSingleton<IAuraScriptFactory, AuraScriptFactory>()
            .RegisterSingleton<IEyeProjectSerializer, EyeProjectSerializer>()
            .RegisterType<IVariablesScriptingApi, VariablesScriptingApi>()
            .RegisterType<IAuraTreeScriptingApi, AuraTreeScriptingApi>()
            .RegisterSingleton<ScriptSourceProviderBase, ScriptSourceBuilder>()
            .RegisterSingleton<IScriptCompiler, ScriptCompiler>();

        var registrator = Container.Resolve<IAuraRegistrator>();
        registrator.Register<CsharpScriptTrigger>();
        registrator.Register<CsharpScriptTriggerV2>();
        registrator.Register<CsharpScriptAction>();
        registrator.Register<ExecuteScriptTrigger>();
        registrator.Register<ExecuteScriptAction>();
        registrator.Register<CsharpAuraOverlay>();
    }
}
