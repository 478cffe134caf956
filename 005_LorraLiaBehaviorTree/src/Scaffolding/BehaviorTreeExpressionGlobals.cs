/*
 * The globals object handed to behavior tree scripts. It exposes a settable blackboard plus a
 * container, a context and scripting APIs. Unity injects the three properties marked [Dependency]
 * when the container builds this object.
 */
using Unity;
using LorraLia.Shared.Model;
using LorraLia.Scripting;
using LorraLia.Scripting.Api;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Scaffolding;

public class BehaviorTreeExpressionGlobals : DisposableReactiveObject
{
    public IFluentLog Log { get; }
    
    public IHasVariables Blackboard { get; set; }
    
    public IUnityContainer Container { get; init; }
    
    [Dependency]
    public IEyeContext Context { get; init; }
    
    [Dependency]
    public IAuraTreeScriptingApi AuraTree { get; init; }
    
    [Dependency]
    public IVariablesScriptingApi Variables { get; init; }
}
