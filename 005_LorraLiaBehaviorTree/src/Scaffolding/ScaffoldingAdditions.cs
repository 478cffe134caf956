using LorraLia.Repl;
using Unity;

namespace LorraLia.BehaviorTree.Scaffolding;

public sealed partial class BTScriptRunner
{
    public BTScriptRunner(IAuraScript script, IUnityContainer container) : base(script, container)
    {
    }
}

public readonly partial struct ReteNodeId
{
    /// <summary>
    /// A graph node shows one tree node, so both share the id text.
    /// </summary>
    public static explicit operator ReteNodeId(BehaviorTreeNodeId nodeId) => new(nodeId.Value);
}
