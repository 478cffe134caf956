using BlazorReteJs;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Modularity;
using TordaLor.StateMachines.Blazor;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTBlazorControlSettingsEditor : BlazorReactiveComponent
{}
