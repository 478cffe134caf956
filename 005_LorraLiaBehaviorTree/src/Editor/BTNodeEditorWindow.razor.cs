using BlazorReteJs;
using DynamicData;
using DynamicData.Binding;
using LorraLia.BehaviorTree.Editor.Utils;
using LorraLia.BehaviorTree.Editor.Utils.Model;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Serialization;
using LorraLia.BehaviorTree.Services;
using LorraLia.BehaviorTree.Utils;
using LorraLia.Repl;
using LorraLia.Scripting.Metadata;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Rendering.Reflection;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;
using AntDesign;

namespace LorraLia.BehaviorTree.Editor;

[BlazorView(IsForManualRegistrationOnly = true)]
public partial class BTNodeEditorWindow : BlazorReactiveComponent<BTNodeEditorWindowInfo>
{
}
