using System.Reactive.Linq;
using LorraLia.Shared.ViewModels;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;

namespace LorraLia.UI.BehaviorTreeEditor;

public partial class EyeBehaviorTreeComponent : BlazorReactiveComponent
{
}
