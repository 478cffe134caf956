using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Repl;
using LorraLia.Scripting.Projects;
using LorraLia.Scripting.Services;
using LorraLia.Shared.Model;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using Unity;
using Unity.Lifetime;

namespace LorraLia.BehaviorTree.Scaffolding;

/// <summary>
/// Running the scripts that tree nodes hold.
/// </summary>
public static class BTScriptExtensions
{
    /// <summary>
    /// Compiles the script's source with its references and imports and runs it, returning the
    /// value of its last expression. Globals, when given, are what the script sees as its host.
    /// </summary>
    public static Task<T> Execute<T>(this ReplScript<T> script, object globals = null, CancellationToken cancellationToken = default)
    {
        var options = ScriptOptions.Default
            .WithReferences(script.MetadataReferences ?? new List<MetadataReference>())
            .WithImports(script.Imports ?? new List<string>());
        return CSharpScript.EvaluateAsync<T>(script.SourceCode.ToString(), options, globals, globals?.GetType(), cancellationToken);
    }

    /// <summary>
    /// Runs the script in a tree sandbox built up, as a script run's is, from a child container holding the node's
    /// context (so its AuraTree and Variables work over that context), with the blackboard handed to it; returns what
    /// the script returns.
    /// </summary>
    public static async Task<object> RunWithBlackboard(this IAuraScript script, IUnityContainer container, IEyeContext context, IBehaviorTreeBlackboard blackboard, CancellationToken cancellationToken)
    {
        using var scriptContainer = container.CreateChildContainer();
        scriptContainer.RegisterInstance(context, new ExternallyControlledLifetimeManager());
        var sandbox = scriptContainer.Resolve<BTExpressionSandbox>();
        sandbox.Blackboard = blackboard;
        var state = await script.RunAsync(sandbox, cancellationToken);
        return state.ReturnValue;
    }

    /// <summary>
    /// A script of a tree node whose host is a tree sandbox, which RunWithBlackboard makes for each run.
    /// </summary>
    public static IAuraScript CreateExpressionScript(this IAuraScriptFactory scriptFactory)
    {
        return scriptFactory.Create<BTExpressionSandbox>();
    }

    /// <summary>
    /// The source of the saved project's script file (else its first file); none gives an empty script.
    /// </summary>
    public static string GetScriptSource(this EyeProjectProperties projectProperties)
    {
        var files = projectProperties?.Files ?? Array.Empty<EyeProjectFile>();
        return (files.FirstOrDefault(x => x.Name == EyeProjectSerializer.ScriptFileName) ?? files.FirstOrDefault())?.Content ?? string.Empty;
    }
}
