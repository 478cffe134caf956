using BlazorReteJs;
using LorraLia.BehaviorTree.Nodes;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTIcons
{
}
