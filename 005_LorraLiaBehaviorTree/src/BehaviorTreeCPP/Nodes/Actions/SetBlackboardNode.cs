/*
 * Implements a leaf action that evaluates a C# script expression and stores the result in the
 * tree's blackboard under the output_key entry. A tick validates the key and ports and builds
 * script references from the injected provider. It then turns the key into its writer form, runs
 * the script with globals bound to the blackboard, stores the value and reports Success.
 */
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Xml.Serialization;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.Scripting.Services;
using Unity;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.Actions
{
    
    public sealed record SetBlackboardNodeProperties : ActionNodePropertiesBase
    {
        public override int Version { get; set; } = 2;

        public override string ToString()
        {
            return $"{nameof(SetBlackboardNodeProperties)}()";
        }
    }

    [XmlRoot("SetBlackboard")]
    public class SetBlackboardNode : ActionNode<SetBlackboardNodeProperties>
    {
        /// <summary>
        /// Injected by the Unity container and used on every tick, so the node must be built
        /// through the container before it runs.
        /// </summary>
        [Dependency]
        public IDefaultReferencesProvider DefaultReferencesProvider { get; init; }
        
        public override string XmlName => "SetBlackboard";

        [XmlAttribute(AttributeName = "output_key")]
        public string VariableName { get; set; }
        
        [XmlAttribute(AttributeName = "value")]
        public string ExpressionText { get; set; } = default!;

        public Type DefaultVariableType { get; set; } = typeof(object);
        
        protected override NodeStatus TickInternal(CancellationToken cancellationToken)
        {
            // Whitespace-only keys are rejected along with null or empty ones, so a key of "  "
            // throws before any script runs.
            if (string.IsNullOrWhiteSpace(VariableName))
            {
                throw new InvalidOperationException($"Tree {RootTree.NodeId} node {NodeId} is missing 'output_key'");
            }
            CheckProvidedPorts(Properties.GetType());
            log.Debug($"Set key ({VariableName}) = ({ExpressionText})");

            var rewriter = new BlackboardSyntaxRewriter(RootTree.TreeContext.Blackboard, log);
            var chain = DefaultReferencesProvider.CreateChain().UseCs().ExcludeMetadata();
            var refs = chain.All().ToArray();
            var resultingText = ReplaceVariableUsages(VariableName);
            var variableWriter = new BlackboardSyntaxRewriter(RootTree.TreeContext.Blackboard, log);
            resultingText = variableWriter.ReplaceVariablesWithWriters(resultingText);
            // Blocks the ticking thread until the script finishes, and passes the cancellation
            // token through so cancelling the tree can stop the evaluation.
            var value = CSharpScript.EvaluateAsync(
                    ExpressionText,
                    CSharpScript.CreateDefaultOptions().WithReferences(refs),
                    new CSharpScriptGlobals
                    {
                    }.ConfigureGlobals(RootTree.TreeContext.Blackboard, rewriter),
                    typeof(CSharpScriptGlobals),
                    cancellationToken)
                .ConfigureAwait(false).GetAwaiter().GetResult();
            log.Info($"Set variable {VariableName} = [{value}]");
            // The entry is addressed by the rewritten key text rather than by the raw
            // VariableName.
            RootTree.TreeContext.Blackboard.AddOrUpdateFromString(resultingText, value, log);
            return NodeStatus.Success;
        }
    }
}
