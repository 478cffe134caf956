using LorraLia.Shared.Services;
using JetBrains.Annotations;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.CsScriptAuras.Triggers.CsharpScript;

/// <summary>
/// View for the trigger itself, with no extra members.
/// </summary>
[BlazorView(DataContextType = typeof(CsharpScriptTrigger))]
public partial class CsharpScriptTriggerComponent : BlazorReactiveComponent
{
}
