/*
 * Contract for an aura action backed by a C# script project and linked auras, with a run time
 * limit, a cancellation flag and a read-only run state.
 */
using LorraLia.Shared.Actions;
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using System;
using LorraLia.Scripting.Projects;

namespace LorraLia.CsScriptAuras.Actions.CsharpScript;

public interface ICsharpScriptAction : IAuraAction, IHasAuraScriptProject, IHasLinkedAuras
{
    TimeSpan MaximumExecutionTime { get; set; }

    bool IgnoreCancellation { get; set; }

    CsharpScriptActionState ScriptState { get; }
}
