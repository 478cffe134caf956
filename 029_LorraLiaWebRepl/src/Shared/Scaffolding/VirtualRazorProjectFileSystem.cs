using Microsoft.AspNetCore.Razor.Language;

namespace LorraLia.Web.Repl.Shared.Scaffolding;

/// <summary>
/// In-memory Razor file system for the REPL: the project hands its components to the engine directly, so the
/// file system holds nothing and every lookup (imports included) finds no item.
/// </summary>
public sealed class VirtualRazorProjectFileSystem : RazorProjectFileSystem
{
    public override IEnumerable<RazorProjectItem> EnumerateItems(string basePath)
    {
        NormalizeAndEnsureValidPath(basePath);
        return Array.Empty<RazorProjectItem>();
    }

    public override RazorProjectItem GetItem(string path) => GetItem(path, fileKind: null);

    public override RazorProjectItem GetItem(string path, string fileKind)
    {
        return new NotFoundProjectItem(string.Empty, NormalizeAndEnsureValidPath(path), fileKind);
    }

    private sealed class NotFoundProjectItem : RazorProjectItem
    {
        public NotFoundProjectItem(string basePath, string path, string fileKind)
        {
            BasePath = basePath;
            FilePath = path;
            FileKind = fileKind ?? FileKinds.GetFileKindFromFilePath(path);
        }

        public override string BasePath { get; }

        public override string FilePath { get; }

        public override string FileKind { get; }

        public override bool Exists => false;

        public override string PhysicalPath => throw new NotSupportedException();

        public override Stream Read() => throw new NotSupportedException();
    }
}
