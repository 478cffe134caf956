/*
 * Three tick results; Success has value 0, so default(NodeStatus) is Success.
 */
namespace LorraLia.BehaviorTree.Nodes;

public enum NodeStatus { Success, Failure, Running }
