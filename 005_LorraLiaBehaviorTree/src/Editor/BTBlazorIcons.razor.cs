using BlazorReteJs;
using LorraLia.BehaviorTree.Editor.Utils.Model;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Scripting;
using LorraLia.Scripting.Metadata;
using TordaLor.Blazor;
using TordaLor.Blazor.Rendering;
using TordaLor.Blazor.Rendering.Reflection;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTIcons
{
}
