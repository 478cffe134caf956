/*
 * Defines a disposable script visitor that also carries a replaceable evaluator.
 */
using System;
using LorraLia.Repl.Visitors;
using LorraLia.Shared.Services;

namespace LorraLia.Scripting.Visitors
{
    public interface ICsharpScriptVisitor : IAuraScriptVisitor, IDisposable
    {
        /// <summary>
        /// Writable, so callers can swap the evaluator after construction.
        /// </summary>
        IAuraListStateEvaluator LinkedAuras { get; set; }
    }
}
