/*
 * Holds a script together with its globals and runs the script against a set of variables. Execute
 * stores the variables as the globals' blackboard and then runs the script with those globals.
 * LoadProperties ignores its input, and SaveProperties returns a new default properties object.
 */
using System;
using System.Collections.Immutable;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using LorraLia.Repl;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Scripting;
using LorraLia.Scripting.Api;
using LorraLia.Scripting.Projects;
using TordaLor.Logging;
using Newtonsoft.Json;
using TordaLor.Scaffolding;
using PropertyBinder;

namespace LorraLia.BehaviorTree.Scaffolding;

public sealed class BehaviorTreeCsharpFunction<T> : DisposableReactiveObject, ICanSetContext, IHasContext
{
    public IFluentLog Log { get; }
    
    public IEyeContext Context { get; set; }
    
    public ReplScript<T> Script { get; }
    
    public BehaviorTreeExpressionGlobals ScriptGlobals { get; }

    public ReactiveWorkspace Workspace { get; }

    public Task<T> Execute(IHasVariables variables)
    {
        // A missing script is checked first, so it throws ApplicationException even when variables
        // is also null.
        if (Script == null)
        {
            throw new ApplicationException($"No script initialized - previous compilation had failures or it wasn't executed at all");
        }
        if (variables == null)
        {
            throw new ArgumentNullException(nameof(variables));
        }
        // The blackboard stays set after the call, and each Execute replaces it on the one shared
        // globals instance.
        ScriptGlobals.Blackboard = variables;
        // The task is returned without awaiting, so script failures surface when the caller awaits
        // it.
        return Script.Execute(ScriptGlobals);
    }

    public void LoadProperties(EyeProjectProperties projectProperties)
    {
    }
        
    public EyeProjectProperties SaveProperties()
    {
        return new EyeProjectProperties();
    }
}
