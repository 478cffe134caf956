/*
 * Represents a Razor project item at a path with no file. It keeps the base and file paths,
 * reports Exists as false, and throws NotSupportedException for the physical path or reading.
 */
using System.IO;
using Microsoft.AspNetCore.Razor.Language;

namespace LorraLia.Repl.Internal;

internal class NotFoundProjectItem : RazorProjectItem
{
    public NotFoundProjectItem(string basePath, string path)
    {
        BasePath = basePath;
        FilePath = path;
    }

    public override string BasePath { get; }

    public override string FilePath { get; }

    public override bool Exists => false;

    public override string PhysicalPath => throw new NotSupportedException();

    public override Stream Read() => throw new NotSupportedException();
}
