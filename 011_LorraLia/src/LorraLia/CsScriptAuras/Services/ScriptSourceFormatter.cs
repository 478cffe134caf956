/*
 * Merges a script and the scripts returned by TraverseReferences into one source text. Each script
 * is wrapped in banner comments that name it, and blocks are separated by blank lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DynamicData;
using LorraLia.CsScriptAuras.Scripting;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using QuikGraph.Algorithms;
using QuikGraph.Algorithms.Search;

namespace LorraLia.CsScriptAuras.Services;

internal sealed partial class ScriptSourceFormatter : IScriptSourceFormatter
{
    private static readonly IFluentLog Log = typeof(IScriptSourceFormatter).PrepareLogger();

    public string FormatScripts(IScript script)
    {
        var allSourceCode = TraverseReferences(script)
            .Select(
                x =>
                {
                    var sb = new StringBuilder();
                    sb.AppendLine("/* ------------------------------------------------- */");
                    sb.AppendLine($@"/* Script ""{x.ScriptName}"" content */");
                    sb.AppendLine("/* ------------------------------------------------- */");
                    sb.AppendLine(x.SourceCode);
                    sb.AppendLine("/* ------------------------------------------------- */");
                    return sb.ToString();
                })
            .JoinStrings(Environment.NewLine + Environment.NewLine);
        return allSourceCode;
    }

    private static void FindBestDfs(
        IScript script,
        ISet<IScript> foundReferences)
    {
        // A null reference is skipped, so nothing null is added to the set.
        if (script == null)
        {
            return;
        }

        // Walks depth-first and adds every reachable script to foundReferences. Add returns false
        // for a script already present, which ends that branch, so a cycle such as A -> B -> A
        // visits A and B once each and stops.
        if (!foundReferences.Add(script))
        {
            return;
        }
        foreach (var reference in script.ScriptReferences.EmptyIfNull())
        {
            FindBestDfs(reference, foundReferences);
        }
    }
}
