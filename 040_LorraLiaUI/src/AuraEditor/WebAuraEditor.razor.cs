using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.UI.AuraEditor;

public partial class WebAuraEditor : BlazorReactiveComponent
{
}

public partial class AuraVariablesEditor : BlazorReactiveComponent<AuraVariablesEditorViewModel>
{
}

[BlazorView(ViewTypeKey = "SecondaryPanelTabTitle")]
public partial class AuraVariablesTitle : BlazorReactiveComponent<AuraVariablesEditorViewModel>
{
}
