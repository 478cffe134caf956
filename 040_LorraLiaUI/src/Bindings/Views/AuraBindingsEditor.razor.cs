using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using TordaLor.Blazor;
using LorraLia.Shared.Bindings;
using LorraLia.Shared.ViewModels;
using TordaLor.Scaffolding;

namespace LorraLia.UI.Bindings.Views;

public partial class AuraBindingsEditor : BlazorReactiveComponent<IAuraBindingsEditor>
{
}
