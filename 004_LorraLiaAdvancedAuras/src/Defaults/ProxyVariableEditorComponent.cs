/*
 * Blazor view whose attribute binds ProxyVariableEditor as its data context.
 */
using TordaLor.Blazor.Services;

namespace LorraLia.AdvancedAuras.Defaults;

[BlazorView(DataContextType = typeof(ProxyVariableEditor))]
public class ProxyVariableEditorComponent : TordaLor.Blazor.BlazorReactiveComponent
{
}
