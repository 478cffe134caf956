/*
 * Obsolete contract for an aura action that keeps raw script source text and an evaluator over its
 * linked auras.
 */
using LorraLia.Shared.Actions;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Actions.ExecuteScript;

[Obsolete("Replaced by CsharpScriptAction")]
public interface IExecuteScriptAction : IAuraAction
{
    IAuraListStateEvaluator LinkedAuras { get; }

    string SourceCode { get; set; }
}
