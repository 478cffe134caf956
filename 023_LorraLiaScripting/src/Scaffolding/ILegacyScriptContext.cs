/*
 * Init-only bundle for legacy scripts: user and script code, the Unity container, the item context
 * and shared services.
 */
using Unity;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using TordaLor.Logging;

namespace LorraLia.Scripting.Scaffolding
{
    public interface ILegacyScriptContext
    {
        string UserCode { get; init; }
        
        string ScriptCode { get; init; }

        IUnityContainer Container { get; init; }
        
        IEyeContext Context { get; init; }

        IEyeSharedServices EyeSharedServices { get; init; }
    }
}
