/*
 * Describes one code file by its path, name, text content, Roslyn document id, read-only flag and
 * revision, with FullPath and the derived file type left out of JSON serialization.
 */
using System.Text.Json.Serialization;
using LorraLia.Shared;
using Microsoft.CodeAnalysis;
using TordaLor.Scaffolding;

namespace LorraLia.Repl;

public sealed record CodeFile : IHasPath, IHasName
{
    private static readonly LazyStringPool<CodeFileType> FileTypePool = new(CodeFileTypeExtensions.GetFileType);

    [JsonIgnore]
    public required string FullPath { get; set; }
    public string Name { get; set; } = null!;
    public string Path { get; set; } = null!;
    public required string Content { get; init; }
    public required DocumentId DocumentId { get; init; }
    public bool IsReadOnly { get; init; }
    public long Revision { get; init; }
    /// <summary>
    /// The type is found from the extension of Path, not FullPath, by passing it to the pool built
    /// on CodeFileTypeExtensions.GetFileType.
    /// </summary>
    [JsonIgnore]
    public CodeFileType FileType => FileTypePool.Get(System.IO.Path.GetExtension(Path));
}
