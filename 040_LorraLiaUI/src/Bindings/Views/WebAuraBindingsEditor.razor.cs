using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using LorraLia.Shared.Bindings;
using LorraLia.Shared.ViewModels;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.UI.Bindings.Views;

public partial class WebAuraBindingsEditor : BlazorReactiveComponent<IAuraBindingsEditor>
{
}
