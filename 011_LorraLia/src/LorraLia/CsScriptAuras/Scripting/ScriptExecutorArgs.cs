using LorraLia.Shared;
using Unity;

namespace LorraLia.CsScriptAuras.Scripting;

/// <summary>
/// What ScriptCompiler hands to a loaded script: the container and the two contexts it runs in.
/// </summary>
public sealed record ScriptExecutorArgs(IUnityContainer Container, IEyeSharedServices SharedContext, IEyeContext AuraContext);
