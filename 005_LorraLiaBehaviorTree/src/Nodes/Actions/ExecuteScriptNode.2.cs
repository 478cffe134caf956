/*
 * A partial action node tagged "Execute Script" that holds script source text and exposes a Roslyn
 * Workspace.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using TordaLor.Modularity;
using Unity;
using TordaLor.Scaffolding;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Native;

namespace LorraLia.BehaviorTree.Nodes.Actions
{
    [AuraEntity(Name = "Execute Script")]
    public sealed partial class ExecuteScriptNode : ActionNode<ExecuteScriptNodeProperties>
    {
        /// <summary>
        /// This property carries AuraProperty, but the Workspace property below does not.
        /// </summary>
        [AuraProperty]
        public SourceText ExpressionText { get; set; }
        
        /// <summary>
        /// Each read goes to workspace.Value, and this property keeps no copy.
        /// </summary>
        public Workspace Workspace => workspace.Value;
    }    
}
