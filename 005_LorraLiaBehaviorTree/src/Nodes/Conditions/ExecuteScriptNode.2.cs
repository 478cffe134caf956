/*
 * Condition node tagged "Execute Script" that holds a script, a logging event stream, linked auras
 * and code-editor file templates, and implements IHasAuraScriptProject, IHasLinkedAuras and
 * IHasContext.
 */
using System;
using System.Collections.Generic;
using LorraLia.Blazor.Shared.CodeEditor;
using LorraLia.Blazor.Shared.CodeEditor.Templates;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Nodes.Decorators;
using LorraLia.Repl;
using LorraLia.Scripting.Projects;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Scripting;
using LorraLia.Shared.Services;
using TordaLor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Execute Script")]
public sealed class ExecuteScriptNode : ConditionNode<ExecuteScriptNodeProperties>, IHasAuraScriptProject, IHasLinkedAuras, IHasContext
{
    [AuraProperty]
    public IAuraScript Script { get; }
    /// <summary>
    /// Exposed as an IObservable, so consumers subscribe to AuraEvent notifications instead of
    /// reading a stored list.
    /// </summary>
    public IObservable<AuraEvent> LoggingEvents { get; }
    public IAuraListStateEvaluator LinkedAuras { get; }
    public IReadOnlyList<CodeEditorFileTemplate> FileTemplates { get; }
    /// <summary>
    /// IsMaximized is the only settable member; IsReadOnly and the rest are getter-only.
    /// </summary>
    public bool IsMaximized { get; set; }
    public bool IsReadOnly { get; }
}
