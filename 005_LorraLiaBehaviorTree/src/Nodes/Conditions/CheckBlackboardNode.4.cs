/*
 * A partial condition node tagged "Check Blackboard" that holds expression source text and a
 * Roslyn Workspace. It has the same ExpressionText and Workspace pair as the Execute Script and
 * Set Blackboard nodes, but no variable name.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Kernel;
using LorraLia.BehaviorTree.Blackboard;
using LorraLia.BehaviorTree.Nodes.Actions;
using LorraLia.Scripting.CodeEditor.Host;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;
using TordaLor.Bindings;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Services;
using Unity;

namespace LorraLia.BehaviorTree.Nodes.Conditions
{
    [AuraEntity(Name = "Check Blackboard")]
    public sealed partial class CheckBlackboardNode : ConditionNode<CheckBlackboardNodeProperties>
    {
        /// <summary>
        /// This is the only AuraProperty on this node.
        /// </summary>
        [AuraProperty]
        public SourceText ExpressionText { get; set; }
 
        /// <summary>
        /// Each access reads workspace.Value.
        /// </summary>
        public Workspace Workspace => workspace.Value;
    }    
}
