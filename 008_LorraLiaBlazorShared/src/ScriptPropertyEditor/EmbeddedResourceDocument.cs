using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

/// <summary>
/// A file of the script's project that is embedded into the compiled assembly.
/// </summary>
public sealed record EmbeddedResourceDocument(DocumentId Id, string Path);
