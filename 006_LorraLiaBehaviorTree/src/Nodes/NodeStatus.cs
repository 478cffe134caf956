/*
 * Lists the results a node can report; Success is first, so it is the default value.
 */
namespace LorraLia.BehaviorTree.Nodes;

public enum NodeStatus
{
    Success,

    Failure,

    Running,

    Idle,

    Error
}
