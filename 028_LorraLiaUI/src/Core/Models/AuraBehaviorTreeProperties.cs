/*
 * Behavior tree item properties: a load flag, the tree root and a settable version; its text form
 * shows only name and path.
 */
using LorraLia.BehaviorTree;

namespace LorraLia.UI.Core.Models;

public sealed record AuraBehaviorTreeProperties : EyeItemProperties
{
    public const string IdPrefix = "BT";

    public bool IsLoaded { get; set; }

    public BehaviorTreeRootProperties TreeRoot { get; set; }

    public override int Version { get; set; }

    public override string ToString()
    {
        return $"BehaviorTree {Name} ({Path})";
    }
}
