using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Repl;
using LorraLia.Scripting.Projects;
using LorraLia.Scripting.Services;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;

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
    /// Runs the script with the blackboard handed to its tree sandbox and returns what it returns.
    /// </summary>
    public static async Task<object> RunWithBlackboard(this IAuraScript script, IBehaviorTreeBlackboard blackboard, CancellationToken cancellationToken)
    {
        var host = script.Host?.Value;
        if (host is BTExpressionSandbox sandbox)
        {
            sandbox.Blackboard = blackboard;
        }

        var state = await script.RunAsync(host, cancellationToken);
        return state.ReturnValue;
    }

    /// <summary>
    /// A script of a tree node whose host is a tree sandbox, which RunWithBlackboard hands the blackboard.
    /// </summary>
    public static IAuraScript CreateExpressionScript(this IAuraScriptFactory scriptFactory)
    {
        var script = scriptFactory.Create<BTExpressionSandbox>();
        script.Host = new Lazy<object>(() => new BTExpressionSandbox());
        return script;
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
