/*
 * A disposable aura script visitor that carries a settable evaluator for the state of linked
 * auras.
 */
using System;
using LorraLia.Repl.Visitors;
using LorraLia.Scripting.Scaffolding;
using LorraLia.Shared.Services;

namespace LorraLia.Scripting.Visitors;

public interface ILinkedAurasScriptVisitor : IAuraScriptVisitor, IDisposable
{
    IAuraListStateEvaluator LinkedAuras { get; set; }
}
