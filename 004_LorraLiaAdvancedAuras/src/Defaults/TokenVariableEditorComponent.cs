/*
 * Blazor view whose attribute binds TokenVariableEditor as its data context.
 */
using TordaLor.Blazor.Services;

namespace LorraLia.AdvancedAuras.Defaults;

[BlazorView(DataContextType = typeof(TokenVariableEditor))]
public class TokenVariableEditorComponent : TordaLor.Blazor.BlazorReactiveComponent
{
}
