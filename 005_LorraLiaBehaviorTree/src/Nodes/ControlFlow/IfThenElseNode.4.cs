/*
 * A sealed control-flow node tagged "IfThenElse" that implements IControlFlowNode and allows up to
 * two outputs.
 */
using DynamicData;
using DynamicData.Kernel;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Bindings;
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow
{
    [AuraEntity(Name = "IfThenElse")]
    public sealed class IfThenElseNode : NodeBase<IfThenElseNodeProperties>, IControlFlowNode
    {
        /// <summary>
        /// There are two outputs, while the input limit stays as NodeBase defines it.
        /// </summary>
        public override int MaxOutputs => 2;
        
        public override void Reset()
        {
            
        }
    }
}
