/*
 * Contract for an aura trigger evaluated by a C# script project with linked auras, a time limit, a
 * randomised evaluation period and enablement control.
 */
using System.Reactive.Linq;
using LorraLia.Scripting.Projects;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using TordaLor.Common;

namespace LorraLia.CsScriptAuras.Triggers.CsharpScript;

public interface ICsharpScriptTrigger : IAuraTrigger, IEnablementController, IHasAuraScriptProject, IHasLinkedAuras
{
    TimeSpan MaximumExecutionTime { get; set; }

    RandomTimeSpan EvaluationPeriod { get; set; }

    /// <summary>
    /// Returns the script's nullable bool verdict.
    /// </summary>
    Task<bool?> Execute(CancellationToken cancellationToken);
}
