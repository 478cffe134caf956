using System.Collections.Immutable;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace LorraLia.Repl;

/// <summary>
/// Workspace helpers the engine calls: public stand-ins for the Roslyn helpers of the same names that Roslyn keeps
/// internal, and the project-graph helpers the visitors use. Declared in LorraLia.Repl so every engine namespace sees them.
/// </summary>
public static class RoslynProjectExtensions
{
    private static readonly ConditionalWeakTable<Solution, object> SolutionVersions = new();
    private static int lastSolutionVersion;

    extension(Solution solution)
    {
        /// <summary>
        /// Number of this solution snapshot: each new snapshot seen gets a higher number, the same snapshot always the same
        /// one, so an unchanged workspace keeps its version and any change gives a newer one.
        /// </summary>
        public int WorkspaceVersion => (int)SolutionVersions.GetValue(solution, _ => Interlocked.Increment(ref lastSolutionVersion));
    }

    extension(TextDocument document)
    {
        /// <summary>
        /// Kind of the document: compiled document, additional document or analyzer config.
        /// </summary>
        public TextDocumentKind Kind => document switch
        {
            Document => TextDocumentKind.Document,
            AnalyzerConfigDocument => TextDocumentKind.AnalyzerConfigDocument,
            _ => TextDocumentKind.AdditionalDocument
        };
    }

    /// <summary>
    /// Document, additional document or analyzer config document with the id; null when the solution has none.
    /// </summary>
    public static TextDocument GetTextDocument(this Solution solution, DocumentId documentId)
    {
        return solution.GetDocument(documentId) ?? solution.GetAdditionalDocument(documentId) ?? solution.GetAnalyzerConfigDocument(documentId);
    }

    public static ValueTask<TextDocument> GetTextDocumentAsync(this Solution solution, DocumentId documentId)
    {
        return ValueTask.FromResult(solution.GetTextDocument(documentId));
    }

    /// <summary>
    /// Document of the project with the given file path (or name when it has no path); null when there is none.
    /// </summary>
    public static Document GetTextDocument(this Project project, string filePath)
    {
        return project.Documents.FirstOrDefault(x => string.Equals(x.GetFilePath(), filePath, StringComparison.OrdinalIgnoreCase));
    }

    public static Document GetDocument(this Project project, TordaLor.IO.OSPath filePath)
    {
        return project.Documents.FirstOrDefault(x => new TordaLor.IO.OSPath(x.GetFilePath()).Equals(filePath))
               ?? project.Documents.FirstOrDefault(x => string.Equals(x.Name, filePath.Name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// The document with the new text, whatever kind of document it is.
    /// </summary>
    public static TextDocument WithText(this TextDocument document, SourceText text)
    {
        var solution = document.Project.Solution;
        return document switch
        {
            Document => solution.WithDocumentText(document.Id, text).GetTextDocument(document.Id),
            AnalyzerConfigDocument => solution.WithAnalyzerConfigDocumentText(document.Id, text).GetTextDocument(document.Id),
            _ => solution.WithAdditionalDocumentText(document.Id, text).GetTextDocument(document.Id)
        };
    }

    public static TextDocument GetTextDocument(this Project project, DocumentId documentId)
    {
        return project.GetDocument(documentId) ?? project.GetAdditionalDocument(documentId) ?? project.GetAnalyzerConfigDocument(documentId);
    }

    public static Project GetRequiredProject(this Solution solution, ProjectId projectId)
    {
        return solution.GetProject(projectId) ?? throw new InvalidOperationException($"Project {projectId} is not in solution {solution.Id}");
    }

    public static async Task<Compilation> GetRequiredCompilationAsync(this Project project, CancellationToken cancellationToken)
    {
        return await project.GetCompilationAsync(cancellationToken).ConfigureAwait(false)
               ?? throw new InvalidOperationException($"Project {project.Name} does not support compilation");
    }

    /// <summary>
    /// Documents, additional documents and analyzer config documents of the project.
    /// </summary>
    public static IEnumerable<TextDocument> EnumerateTextDocuments(this Project project)
    {
        return project.Documents.Cast<TextDocument>().Concat(project.AdditionalDocuments).Concat(project.AnalyzerConfigDocuments);
    }

    /// <summary>
    /// Source-generated documents and files named *.g.* (generated imports, stubs) count as generated.
    /// </summary>
    public static bool IsGeneratedFile(this TextDocument document)
    {
        if (document is SourceGeneratedDocument)
        {
            return true;
        }

        var fileName = Path.GetFileName(document.FilePath ?? document.Name) ?? string.Empty;
        return fileName.Contains(".g.", StringComparison.OrdinalIgnoreCase);
    }

    public static SourceText GetTextSynchronously(this TextDocument document, CancellationToken cancellationToken = default)
    {
        return document.GetTextAsync(cancellationToken).GetAwaiter().GetResult();
    }

    public static VersionStamp GetTextVersionSynchronously(this TextDocument document, CancellationToken cancellationToken = default)
    {
        return document.GetTextVersionAsync(cancellationToken).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Path of the document: its file path when it has one, else its name.
    /// </summary>
    public static string GetFilePath(this TextDocument document)
    {
        return string.IsNullOrEmpty(document.FilePath) ? document.Name : document.FilePath;
    }

    /// <summary>
    /// Projects this project references directly that are in its solution.
    /// </summary>
    public static ImmutableArray<Project> GetProjectDependencies(this Project project)
    {
        return project.ProjectReferences
            .Select(x => project.Solution.GetProject(x.ProjectId))
            .Where(x => x != null)
            .ToImmutableArray();
    }

    /// <summary>
    /// The project followed by every project it references, directly or through others, each once.
    /// </summary>
    public static ImmutableArray<Project> GetProjectWithDependencies(this Project project)
    {
        var result = new List<Project>();
        var visited = new HashSet<ProjectId>();
        var pending = new Queue<Project>();
        pending.Enqueue(project);
        while (pending.Count > 0)
        {
            var current = pending.Dequeue();
            if (!visited.Add(current.Id))
            {
                continue;
            }

            result.Add(current);
            foreach (var dependency in current.GetProjectDependencies())
            {
                pending.Enqueue(dependency);
            }
        }

        return result.ToImmutableArray();
    }

    /// <summary>
    /// Assembly name tied to the project's current sources: the project name followed by its dependent version, so a
    /// changed project never reuses the assembly name of an earlier build.
    /// </summary>
    public static async Task<string> GetStampedAssemblyName(this Project project)
    {
        var version = await project.GetDependentVersionAsync().ConfigureAwait(false);
        return $"{project.Name}_{(uint)version.GetHashCode():x8}";
    }

    public static async Task<ImmutableArray<T>> ToImmutableArrayAsync<T>(this IAsyncEnumerable<T> source, CancellationToken cancellationToken = default)
    {
        var builder = ImmutableArray.CreateBuilder<T>();
        await foreach (var item in source.WithCancellation(cancellationToken).ConfigureAwait(false))
        {
            builder.Add(item);
        }

        return builder.ToImmutable();
    }
}
