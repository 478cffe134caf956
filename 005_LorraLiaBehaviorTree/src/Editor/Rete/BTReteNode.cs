/*
 * Rete editor node that adds a read-only identifier of type ReteNodeId.
 */
using BlazorReteJs.Api;

namespace LorraLia.BehaviorTree.Editor.Rete;

public class BTReteNode : ReteNode
{
    public ReteNodeId Id { get; }
}
