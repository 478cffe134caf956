/*
 * A partial action node tagged "Set Blackboard" that pairs a variable name with expression source
 * text, both marked AuraProperty, and exposes a Roslyn Workspace read through a field.
 */
using System.Numerics;
using LorraLia.BehaviorTree.Blackboard;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.Scripting.CodeEditor.Host;
using LorraLia.Shared;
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
using Unity.Resolution;
using TordaLor.Scaffolding;
using LorraLia.BehaviorTree.Nodes.ControlFlow;

namespace LorraLia.BehaviorTree.Nodes.Actions
{
    [AuraEntity(Name = "Set Blackboard")]
    public sealed partial class SetBlackboardNode : ActionNode<SetBlackboardNodeProperties>
    {
        /// <summary>
        /// A plain string auto-property, so null or empty names are not rejected here.
        /// </summary>
        [AuraProperty]
        public string VariableName { get; set; }
        
        /// <summary>
        /// The expression is held as Roslyn SourceText rather than as a plain string.
        /// </summary>
        [AuraProperty]
        public SourceText ExpressionText { get; set; }
        
        /// <summary>
        /// It is not an AuraProperty, and each access returns workspace.Value.
        /// </summary>
        public Workspace Workspace => workspace.Value;
    }    
}
