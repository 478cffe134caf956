/*
 * Defines a condition node that runs a script: it holds the script, a script runner, a stream of
 * logging events and linked aura state, and offers code editor file templates.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using DynamicData;
using LorraLia.Blazor.Shared.CodeEditor.Templates;
using LorraLia.Repl;
using LorraLia.Scripting;
using LorraLia.Scripting.Projects;
using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Execute Script")]
public sealed partial class ExecuteScriptNode : ConditionNode<ExecuteScriptNodeProperties>,
                                        IHasAuraScriptProject,
                                        IHasLinkedAuras,
                                        IHasContext
{
    [AuraProperty]
    public IAuraScript Script { get; } = null!;

    public IObservable<AuraEvent> LoggingEvents { get; }

    public IAuraScriptRunner ScriptRunner { get; } = null!;

    public IAuraListStateEvaluator LinkedAuras { get; }

    /// <summary>
    /// Builds a new one-element array on every read, holding only the C# code template.
    /// </summary>
    public IReadOnlyList<CodeEditorFileTemplate> FileTemplates => new[] { CSharpFileTemplateHelper.CSharpCodeTemplate };

    public bool IsReadOnly { get; }
}
