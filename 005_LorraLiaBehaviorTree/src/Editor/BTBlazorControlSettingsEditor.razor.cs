using BlazorReteJs;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTBlazorControlSettingsEditor : BlazorReactiveComponent
{}
