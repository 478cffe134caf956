using System;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

/// <summary>
/// The stored entry of the script the editor is opened on, as shown in the editor's title.
/// </summary>
public sealed record ScriptPropertyEditorStoredScript(VersionStamp Version, long Revision, DateTimeOffset LastModifiedAt);
