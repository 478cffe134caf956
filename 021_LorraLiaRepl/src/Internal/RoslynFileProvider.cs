using System.Collections.Immutable;
using System.IO;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Primitives;

namespace LorraLia.Repl.Internal;

/// <summary>
/// Files of a script project (its documents and those of the projects it uses) as they were when the provider was
/// made; paths are the documents' file paths.
/// </summary>
internal sealed class RoslynFileProvider : IScriptFileProvider
{
    private readonly ImmutableDictionary<string, (string Name, byte[] Content)> files;

    private RoslynFileProvider(ImmutableDictionary<string, (string Name, byte[] Content)> files)
    {
        this.files = files;
    }

    public static RoslynFileProvider FromProject(Project project)
    {
        var builder = ImmutableDictionary.CreateBuilder<string, (string Name, byte[] Content)>(StringComparer.OrdinalIgnoreCase);
        foreach (var document in project.GetProjectWithDependencies().SelectMany(x => x.EnumerateTextDocuments()))
        {
            var path = Normalize(document.GetFilePath());
            builder[path] = (Path.GetFileName(path), Encoding.UTF8.GetBytes(document.GetTextSynchronously().ToString()));
        }

        return new RoslynFileProvider(builder.ToImmutable());
    }

    public string[] GetManifestNames() => files.Keys.ToArray();

    public IFileInfo GetFileInfo(string subpath)
    {
        return files.TryGetValue(Normalize(subpath), out var file)
            ? new InMemoryFileInfo(file.Name, file.Content)
            : new NotFoundFileInfo(subpath);
    }

    public IDirectoryContents GetDirectoryContents(string subpath)
    {
        var prefix = Normalize(subpath);
        var items = files
            .Where(x => prefix.Length == 0 || x.Key.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase))
            .Select(x => (IFileInfo)new InMemoryFileInfo(x.Value.Name, x.Value.Content))
            .ToArray();
        return items.Length == 0 && prefix.Length != 0 ? NotFoundDirectoryContents.Singleton : new EnumerableDirectoryContents(items);
    }

    public IChangeToken Watch(string filter) => NullChangeToken.Singleton;

    private static string Normalize(string path) => (path ?? string.Empty).Replace('\\', '/').Trim('/');

    private sealed class InMemoryFileInfo : IFileInfo
    {
        private readonly byte[] content;

        public InMemoryFileInfo(string name, byte[] content)
        {
            Name = name;
            this.content = content;
        }

        public bool Exists => true;
        public long Length => content.Length;
        public string PhysicalPath => null;
        public string Name { get; }
        public DateTimeOffset LastModified { get; } = DateTimeOffset.Now;
        public bool IsDirectory => false;

        public Stream CreateReadStream() => new MemoryStream(content, writable: false);
    }

    private sealed class EnumerableDirectoryContents : IDirectoryContents
    {
        private readonly IReadOnlyList<IFileInfo> items;

        public EnumerableDirectoryContents(IReadOnlyList<IFileInfo> items)
        {
            this.items = items;
        }

        public bool Exists => true;

        public IEnumerator<IFileInfo> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
