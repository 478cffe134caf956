/*
 * One value for each of the four tab view models exposed by IScriptPropertyEditorViewModel.
 */
namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

public enum ScriptPropertyEditorTabKind
{
    Overview,
    Nuget,
    References,
    EmbeddedResources,
}
