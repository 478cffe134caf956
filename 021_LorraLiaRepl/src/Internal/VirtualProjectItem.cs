using System.IO;
using Microsoft.AspNetCore.Razor.Language;

namespace LorraLia.Repl.Internal;

/// <summary>
/// A Razor project item whose content is held in memory.
/// </summary>
internal sealed class VirtualProjectItem : RazorProjectItem
{
    private readonly byte[] content;

    public VirtualProjectItem(string basePath, string filePath, string physicalPath, string relativePhysicalPath, string fileKind, byte[] content)
    {
        BasePath = basePath;
        FilePath = filePath;
        PhysicalPath = physicalPath;
        RelativePhysicalPath = relativePhysicalPath;
        FileKind = fileKind;
        this.content = content;
    }

    public override string BasePath { get; }

    public override string FilePath { get; }

    public override string PhysicalPath { get; }

    public override string RelativePhysicalPath { get; }

    public override string FileKind { get; }

    public override bool Exists => true;

    public override Stream Read() => new MemoryStream(content, writable: false);
}
