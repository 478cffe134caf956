using LorraLia.Repl;

namespace LorraLia.Blazor.Shared.Services;

/// <summary>
/// The script whose properties the editor dialog shows.
/// </summary>
public sealed record AuraScriptPropertiesEditorArgs(IAuraScript Script);
