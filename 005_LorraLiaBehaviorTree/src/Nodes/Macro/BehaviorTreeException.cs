using System;

namespace LorraLia.BehaviorTree.Nodes.Macro;

/// <summary>
/// Base of the errors a tree raises while it runs.
/// </summary>
public class BehaviorTreeException : Exception
{
}
