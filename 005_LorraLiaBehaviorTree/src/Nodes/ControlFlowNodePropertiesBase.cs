/*
 * An abstract base record for control flow node properties that adds nothing to its base.
 */
namespace LorraLia.BehaviorTree.Nodes;

public abstract record ControlFlowNodePropertiesBase : NodePropertiesBase;
