using BlazorReteJs;
using DynamicData;
using DynamicData.Binding;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Services;
using LorraLia.Repl;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;
using AntDesign;

namespace LorraLia.BehaviorTree.Editor;

[BlazorView(IsForManualRegistrationOnly = true)]
public partial class BTNodeEditorWindow : BlazorReactiveComponent<BTNodeEditorWindowInfo>
{
}
