/*
 * Decides a condition by evaluating an expression against the node's blackboard values. Each tick
 * turns the blackboard pairs into named variables, compiles ExpressionText once into a cached
 * expression, and passes the values to it by position.
 */
namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.Conditions
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Xml.Serialization;
    using DynamicData;
    using TordaLor.Native;
    using TordaLor.Scaffolding;
    using Scripting.Services;
    using Scripting.Services.Expressions;
    using Unity;

    public sealed record CheckBlackboardNodeProperties : ConditionNodePropertiesBase
    {
        public override int Version { get; set; } = 2;
    }
    
    [XmlRoot("CheckBlackboard")]
    public class CheckBlackboardNode : ConditionNode<CheckBlackboardNodeProperties>
    {
        /// <summary>
        /// Null until the first tick and reused after that, so a later change to ExpressionText or
        /// to the set of blackboard names is not recompiled.
        /// </summary>
        private ICalculatedExpression compiledExpression;
        
        public override string XmlName => "CheckBlackboard";

        [Dependency]
        public IDefaultReferencesProvider DefaultReferencesProvider { get; init;  }

        [XmlAttribute(AttributeName = "expression")]
        public string ExpressionText { get; set; }

        public Type DefaultVariableType { get; set; } = typeof(Boolean);

        protected override NodeStatus TickInternal(CancellationToken cancellationToken)
        {
            // This lazy query is enumerated twice, for names when compiling and for values when
            // calculating. A null value is replaced by a default built from DefaultVariableType,
            // which is Boolean unless set otherwise.
            var vars = BlackboardProperties
                .Select(
                    pair => (
                        name: CodeVariableName.CreateUnsafe(pair.Key), 
                        value: pair.Value ?? DefaultVariableType.CreateDefault()));
            var expression = compiledExpression ??= ExpressionCompiler.Compile(
                ExpressionText,
                DefaultReferencesProvider.Assemblies,
                DefaultReferencesProvider.Namespaces,
                vars.Select(x => x.name).ToArray());
            var arguments = vars.Select(x => x.value).ToArray();

            var result = expression.Calculate(arguments);
            // A result of true gives Success and false gives Failure. Null or any non-boolean
            // value gives Error.
            return result switch
            {
                true => NodeStatus.Success,
                false => NodeStatus.Failure,
                _ => NodeStatus.Error
            };
        }
    }
}
