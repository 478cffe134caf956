/*
 * Bundles a script's user code and script code with the Unity container, eye context and shared
 * services. All are init-only.
 */
using LorraLia.Shared;
using LorraLia.Shared.Model;
using Unity;

namespace LorraLia.Scripting.Scaffolding;

public interface IScriptContext
{
    string UserCode { get; init; }
    
    string ScriptCode { get; init;} 
    
    IUnityContainer Container { get; init; }
    
    IEyeContext Context { get; init; }
    
    IEyeSharedServices EyeSharedServices { get; init; }
}
