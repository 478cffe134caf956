/*
 * Code-behind for a Blazor description view of a CooldownNode, registered under the
 * BehaviorTreeNodeDescriptionTemplate view key. It shows the remaining cooldown both as a TimeSpan
 * and as a percentage.
 */
using System;
using DynamicData;
using DynamicData.Binding;
using LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;
using LorraLia.BehaviorTree.Nodes.Decorators;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes
{
    [BlazorView(ViewKey = "BehaviorTreeNodeDescriptionTemplate")]
    public partial class CooldownNodeDescription : BlazorReactiveComponent<CooldownNode>
    {
        /// <summary>
        /// Only this class can set this value; the view only reads it.
        /// </summary>
        public double TimeLeftPercentage { get; private set; }
        
        public TimeSpan TimeLeft { get; private set; }
    }
}
