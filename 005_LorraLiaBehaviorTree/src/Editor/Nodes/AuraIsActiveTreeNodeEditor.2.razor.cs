/*
 * Blazor component over an AuraIsActiveNode that exposes three ICommandWrapper commands: one for a
 * popup editor, one for removing an evaluator and one for navigating to an item.
 */
using System.Reactive.Linq;
using System.Windows.Controls;
using DynamicData;
using DynamicData.Alias;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.Wpf.Scaffolding;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public partial class AuraIsActiveTreeNodeEditor : BlazorReactiveComponent<AuraIsActiveNode>
{
    /// <summary>
    /// Getter-only like the other two commands, so all three must be created during construction.
    /// </summary>
    public ICommandWrapper ShowPopupEditor { get; }

    public ICommandWrapper RemoveEvaluator { get; }

    public ICommandWrapper NavigateToItem { get; }
}
