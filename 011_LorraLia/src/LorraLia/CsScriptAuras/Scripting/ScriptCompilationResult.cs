using LorraLia.Shared;
using Unity;

namespace LorraLia.CsScriptAuras.Scripting;

/// <summary>
/// Generated script source plus the runtime objects that are attached before it is compiled.
/// </summary>
public interface ScriptCompilationResult
{
    string UserCode { get; }

    string ScriptCode { get; }

    IUnityContainer Container { get; }

    IEyeContext AuraContext { get; }

    IEyeSharedServices SharedContext { get; }
}
