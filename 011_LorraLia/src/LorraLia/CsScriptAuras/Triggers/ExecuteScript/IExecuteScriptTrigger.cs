/*
 * Obsolete contract for a script trigger that keeps raw source text, a fixed evaluation period,
 * linked aura evaluation and a log toggle.
 */
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using TordaLor.Common;

namespace LorraLia.CsScriptAuras.Triggers.ExecuteScript;

[Obsolete("Replaced by CsharpScriptTrigger")]
public interface IExecuteScriptTrigger : IAuraTrigger, IEnablementController
{
    IAuraListStateEvaluator LinkedAuras { get; }

    TimeSpan EvaluationPeriod { get; set; }

    string SourceCode { get; set; }

    bool ShowScriptLog { get; set; }
}
