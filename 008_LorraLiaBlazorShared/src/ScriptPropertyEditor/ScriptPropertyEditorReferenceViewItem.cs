/*
 * Immutable record describing one assembly reference for display: the directive that names it,
 * identity texts such as version, culture and public key token, the names of the assemblies it
 * references, and flags for whether it is installed, available or a custom path.
 */
using System.Collections.Immutable;
using System.Reflection;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

public sealed record ScriptPropertyEditorReferenceViewItem
{
    public string Key { get; init; }

    public ScriptPropertyEditorReferenceDirectiveKind DirectiveKind { get; init; }

    public string DirectiveValue { get; init; }

    /// <summary>
    /// Any kind other than Import gives "#r".
    /// </summary>
    public string DirectiveLabel => DirectiveKind == ScriptPropertyEditorReferenceDirectiveKind.Import
        ? "#import"
        : "#r";

    public string DisplayName { get; init; }

    public string VersionText { get; init; }

    public string LocationText { get; init; }

    public string FullNameText { get; init; }

    public string CultureText { get; init; }

    public string PublicKeyTokenText { get; init; }

    /// <summary>
    /// Starts as an empty immutable array, so it is null only if an initializer sets it to null.
    /// </summary>
    public IReadOnlyList<string> ReferencedAssemblies { get; init; } = ImmutableArray<string>.Empty;

    public bool IsInstalled { get; init; }

    public bool IsAvailable { get; init; }

    public bool IsCustomPath { get; init; }

    public ScriptPropertyEditorReferenceDirectiveKind? InstalledDirectiveKind { get; init; }

    public string InstalledDirectiveValue { get; init; }

    /// <summary>
    /// Falls back to DirectiveLabel when InstalledDirectiveKind is null or another value; for
    /// example, a null installed kind with DirectiveKind Import gives "#import".
    /// </summary>
    public string InstalledDirectiveLabel => InstalledDirectiveKind switch
    {
        ScriptPropertyEditorReferenceDirectiveKind.Import => "#import",
        ScriptPropertyEditorReferenceDirectiveKind.Reference => "#r",
        _ => DirectiveLabel,
    };

    public Assembly LoadedAssembly { get; init; }

    public override string ToString()
    {
        // Prefers DisplayName, then Key, then the record's default text, so an item without a
        // display name still shows its key.
        return DisplayName ?? Key ?? base.ToString();
    }
}
