/*
 * Blazor view class bound to TargetWindowVariableEditor as its data context, with no members of
 * its own.
 */
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.DefaultAuras.Defaults;

[BlazorView(DataContextType = typeof(TargetWindowVariableEditor))]
public class TargetWindowVariableEditorComponent : BlazorReactiveComponent
{
}
