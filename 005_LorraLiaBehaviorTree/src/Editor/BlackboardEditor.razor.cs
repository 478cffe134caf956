/*
 * Editor for a behavior-tree blackboard view model, exposing its variables as a read-only
 * observable collection.
 */
using System;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

public partial class BlackboardEditor : BlazorReactiveComponent<IBehaviorTreeBlackboard>
{
    public IReadOnlyObservableCollection<AuraVariable> Blackboard { get; private set; }
    /// <summary>
    /// Set to local time when the component is constructed.
    /// </summary>
    public DateTime Now { get; private set; } = DateTime.Now;
}
