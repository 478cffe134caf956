/*
 * Static class for node extensions that declares no members.
 */
using LorraLia.BehaviorTree.Nodes;
using TordaLor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Scaffolding;

public static class NodeExtensions
{
}
