using LorraLia.CsScriptAuras.Actions.CsharpScript;
using JetBrains.Annotations;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.CsScriptAuras.Triggers.CsharpScript;

/// <summary>
/// Action view that sits in the trigger namespace despite its folder.
/// </summary>
[BlazorView(DataContextType = typeof(CsharpScriptAction))]
public partial class CsharpScriptActionComponent : BlazorReactiveComponent
{
}
