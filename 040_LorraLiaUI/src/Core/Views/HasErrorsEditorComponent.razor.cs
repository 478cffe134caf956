using LorraLia.UI.Core.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;

namespace LorraLia.UI.Core.Views;

/// <summary>
/// Blazor view for a HasErrorsEditor model.
/// </summary>
public partial class HasErrorsEditorComponent : BlazorReactiveComponent<HasErrorsEditor>
{
}
