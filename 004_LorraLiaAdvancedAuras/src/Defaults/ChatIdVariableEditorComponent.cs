/*
 * Blazor view whose attribute binds ChatIdVariableEditor as its data context.
 */
using TordaLor.Blazor.Services;

namespace LorraLia.AdvancedAuras.Defaults;

[BlazorView(DataContextType = typeof(ChatIdVariableEditor))]
public class ChatIdVariableEditorComponent : TordaLor.Blazor.BlazorReactiveComponent
{
}
