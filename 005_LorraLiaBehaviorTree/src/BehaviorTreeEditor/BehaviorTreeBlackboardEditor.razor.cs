/*
 * A reactive component bound to a behavior tree node view model that exposes the view model's
 * variable collection as its blackboard, along with the view model's current time.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData.Binding;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Nodes.Decorators;
using LorraLia.Shared.Model;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor;

public class BehaviorTreeBlackboardEditor : BlazorReactiveComponent<IBehaviorTreeNode>
{
    public IReadOnlyObservableCollection<AuraVariable> Blackboard
    {
        get
        {
            // This reads through to the view model on every access, so replacing ViewModel changes
            // which collection the blackboard returns.
            return ViewModel.Variables;
        }
    }

    public DateTime Now => ViewModel.Now;
}
