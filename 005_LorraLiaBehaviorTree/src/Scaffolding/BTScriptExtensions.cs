using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Repl;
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
        if (script.Host.Value is BTExpressionSandbox sandbox)
        {
            sandbox.Blackboard = blackboard;
        }

        var state = await script.RunAsync(cancellationToken: cancellationToken);
        return state.ReturnValue;
    }
}
