/*
 * Condition node built around a script exposed as an aura property. It also carries a read-only
 * list of code editor file templates.
 */
using System.Collections.Generic;
using LorraLia.Blazor.Shared.CodeEditor.Templates;
using LorraLia.Repl;
using LorraLia.Shared.Filtering;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Execute Script")]
public sealed class ExecuteScriptNode : ConditionNode<ExecuteScriptNodeProperties>
{
    [AuraProperty]
    public IAuraScript? Script { get; }

    public IReadOnlyList<CodeEditorFileTemplate> FileTemplates { get; }
}
