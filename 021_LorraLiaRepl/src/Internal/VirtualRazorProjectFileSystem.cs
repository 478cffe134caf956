using Microsoft.AspNetCore.Razor.Language;

namespace LorraLia.Repl.Internal;

/// <summary>
/// In-memory Razor file system for script projects: components are handed to the engine directly, so the file
/// system holds nothing and every lookup (imports included) finds no item. RootNamespace is the namespace the
/// generated components get.
/// </summary>
internal sealed class VirtualRazorProjectFileSystem : RazorProjectFileSystem
{
    public string RootNamespace { get; init; } = IReplProject.DefaultRootNamespace;

    public override IEnumerable<RazorProjectItem> EnumerateItems(string basePath)
    {
        NormalizeAndEnsureValidPath(basePath);
        return Array.Empty<RazorProjectItem>();
    }

    public override RazorProjectItem GetItem(string path) => GetItem(path, fileKind: null);

    public override RazorProjectItem GetItem(string path, string fileKind)
    {
        return new NotFoundProjectItem(string.Empty, NormalizeAndEnsureValidPath(path));
    }
}
