/*
 * Handles `#r "assemblyName: Name"` directives in a REPL script, resolving each named assembly
 * through the injected metadata cache. Before compilation it strips those lines from the script
 * and adds the resolved references to both the script project and the container project. On save
 * it writes each stripped name as a `Reference` item into the project files of the script project
 * and its dependencies, leaving out the container project. On load it reads such references back
 * from the mapped project files and prepends matching directives to submission scripts, so saving
 * and then loading gives back the original directive lines. `StripRDirectives` is the shared step
 * that both removes and collects the directives.
 */
using System.Collections.Immutable;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using LorraLia.Repl.Services;
using LorraLia.Repl.Scaffolding;
using LorraLia.Repl.MSBuild;
using Microsoft.Build.Construction;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Visitors;

internal sealed partial class AssemblyReferencesScriptVisitor : AuraScriptVisitorBase
{
    private static readonly IFluentLog Log = typeof(FileReferencesScriptVisitor).PrepareLogger();
    private static readonly Regex AssemblyNameReferenceParser = AssemblyNameParserRegex();
    /// <summary>
    /// Lookup from assembly name to metadata reference, used both for single directives in
    /// `ResolveReference` and for the batch in `BeforeCompilationAsync`.
    /// </summary>
    private readonly IMetadataReferencesCache metadataReferencesCache;

    public AssemblyReferencesScriptVisitor(
        DocumentId scriptDocumentId, 
        ProjectId containerProjectId, 
        IMetadataReferencesCache metadataReferencesCache) : base()
    {
        this.metadataReferencesCache = metadataReferencesCache;
        // The script project is reached through this document's `ProjectId`, and every method
        // expects that project to hold exactly one document.
        ScriptDocumentId = scriptDocumentId;
        ContainerProjectId = containerProjectId;
    }

    public DocumentId ScriptDocumentId { get; }

    public ProjectId ContainerProjectId { get; }

    /// <summary>
    /// Returns an empty array when the cache has no entry or the entry is not a
    /// `PortableExecutableReference`, and a one-element array otherwise.
    /// </summary>
    public async Task<ImmutableArray<PortableExecutableReference>> ResolveByAssemblyName(AssemblyName assemblyName)
    {
        Log.Debug($"Resolving metadata by assembly name {assemblyName}");
        var metadataReference = metadataReferencesCache.ResolveOrDefault(assemblyName);
        if (metadataReference == null)
        {
            Log.Warn($"Referenced assembly not found by name {assemblyName}");
            return ImmutableArray<PortableExecutableReference>.Empty;
        }

        if (metadataReference is not PortableExecutableReference portableReference)
        {
            Log.Warn(
                $"Referenced assembly is not of type {typeof(PortableExecutableReference)}, but {metadataReference.GetType()}: {metadataReference}");
            return ImmutableArray<PortableExecutableReference>.Empty;
        }

        return ImmutableArray<PortableExecutableReference>.Empty.AddRange(new[] { portableReference });
    }

    /// <summary>
    /// Only the `assemblyName:` form is understood here; any other reference text yields an empty
    /// array. Any exception is logged and also turned into an empty array, so a bad directive never
    /// escapes to the caller.
    /// </summary>
    public override async Task<ImmutableArray<PortableExecutableReference>> ResolveReference(
        string reference,
        string? baseFilePath,
        MetadataReferenceProperties properties)
    {
        try
        {
            if (!TryParseReference(reference, out var assemblyName) || assemblyName == null)
            {
                return ImmutableArray<PortableExecutableReference>.Empty;
            }

            return await ResolveByAssemblyName(assemblyName).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            Log.Warn("Failed to resolve assembly reference " + reference, e);
            return ImmutableArray<PortableExecutableReference>.Empty;
        }
    }

    /// <summary>
    /// The script project's `Single()` document throws unless there is exactly one. Names the cache
    /// cannot resolve are logged and skipped, so compilation still proceeds without them.
    /// </summary>
    public override async Task<Solution> BeforeCompilationAsync(Solution solution)
    {
        var scriptProject = solution.GetProjectOrThrow(ScriptDocumentId.ProjectId);
        var containerProject = solution.GetProjectOrThrow(ContainerProjectId);

        var script = scriptProject.Documents.Single();
        var scriptText = await script.GetTextAsync().ConfigureAwait(false);
        scriptText = StripRDirectives(scriptText, out var references);

        var resolvedReferences = new List<PortableExecutableReference>();
        foreach (var referencedAssembly in references)
        {
            var metadataReference = metadataReferencesCache.ResolveOrDefault(referencedAssembly);
            if (metadataReference is null)
            {
                Log.Warn($"Referenced assembly not found by name {referencedAssembly}");
                continue;
            }

            if (metadataReference is not PortableExecutableReference portableReference)
            {
                Log.Warn(
                    $"Referenced assembly is not of type {typeof(PortableExecutableReference)}, but {metadataReference.GetType()}: {metadataReference}");
                continue;
            }

            resolvedReferences.Add(portableReference);
        }

        var resolvedSolution = solution;

        // The script text is replaced with the stripped text, so the `#r` lines that were handled
        // here are not in what gets compiled.
        resolvedSolution = resolvedSolution.WithDocumentText(script.Id, scriptText, PreservationMode.PreserveValue);
        // Building a hash set drops a reference already present on the project, or one named twice
        // in the script, so it is not added twice.
        var scriptProjectReferences = scriptProject.MetadataReferences
            .Concat(resolvedReferences)
            .ToImmutableHashSet();
        resolvedSolution = resolvedSolution.WithProjectMetadataReferences(scriptProject.Id, scriptProjectReferences);
        // The container project gets the same references so that code in it also compiles against
        // the assemblies the script asked for.
        var containerProjectReferences = containerProject.MetadataReferences
            .Concat(resolvedReferences)
            .ToImmutableHashSet();

        resolvedSolution = resolvedSolution.WithProjectMetadataReferences(
            containerProject.Id,
            containerProjectReferences);

        return resolvedSolution;
    }

    /// <summary>
    /// Directive lines are moved out of the script and into project files as `Reference` items, and
    /// the returned solution holds the stripped script text.
    /// </summary>
    public override async Task<Solution> SaveToFileSystemAsync(Solution solution, DirectoryInfo targetDir)
    {
        if (!Directory.Exists(targetDir.FullName))
        {
            Directory.CreateDirectory(targetDir.FullName);
        }

        var scriptProject = solution.GetProjectOrThrow(ScriptDocumentId.ProjectId);
        var containerProject = solution.GetProjectOrThrow(ContainerProjectId);

        var script = scriptProject.Documents.Single();
        var scriptText = await script.GetTextAsync().ConfigureAwait(false);
        scriptText = StripRDirectives(scriptText, out var references);

        // With no directives the solution is returned unchanged and no project file is opened or
        // written.
        if (references.Length == 0)
        {
            Log.Debug($"Not assembly path references in {script}");
            return solution;
        }

        var resolvedSolution = solution;
        if (references.Length > 0)
        {
            Log.Debug("Stripped directives from script text:\n\t" + references.DumpToTable("\n\t"));
            resolvedSolution = solution.WithDocumentText(script.Id, scriptText, PreservationMode.PreserveValue);
        }

        // Every project the script depends on gets the references, but the container project is
        // left out, so it never receives the directives' references on disk.
        var allProjects = scriptProject
            .GetProjectWithDependencies()
            .Except(new[] { containerProject })
            .ToImmutableArray();
        foreach (var project in allProjects)
        {
            var projectFileInfo = GetProjectFile(targetDir, project);
            if (!Directory.Exists(projectFileInfo.DirectoryName))
            {
                Directory.CreateDirectory(projectFileInfo.DirectoryName);
            }

            Log.Debug($"Loading project file from {projectFileInfo}, project: {project}");

            // A missing project file is started from an empty `ProjectRootElement` and created by
            // the `Save` call below.
            var projectRootElement = projectFileInfo.Exists ? ProjectRootElement.Open(projectFileInfo.FullName) : ProjectRootElement.Create();
            if (projectRootElement == null)
            {
                throw new ArgumentException($"Failed to open the project @ {projectFileInfo} (exists: {projectFileInfo.Exists})");
            }

            // Existing references with the same names are removed first, so saving into a folder
            // whose project file already holds them replaces them instead of adding them again.
            foreach (var existing in projectRootElement.Items.Where(x => x.ItemType == "Reference" && references.Any(y => string.Equals(y.Name, x.Include, StringComparison.OrdinalIgnoreCase))).ToArray())
            {
                var existingParent = existing.Parent;
                existingParent.RemoveChild(existing);
                // An item group left empty after the removal is dropped as well, so repeated saves
                // do not pile up empty `ItemGroup` elements.
                if (existingParent.Count == 0)
                {
                    existingParent.Parent?.RemoveChild(existingParent);
                }
            }

            // Each save adds one new item group holding one `Reference` per collected simple name,
            // in the order the directives appeared.
            var referenceGroup = projectRootElement.AddItemGroup();
            foreach (var reference in references)
            {
                referenceGroup.AddItem("Reference", reference.Name);
            }

            Log.Debug($"Saving changes back to {projectFileInfo}");
            projectRootElement.Save(projectFileInfo.FullName);
        }

        return resolvedSolution;
    }

    /// <summary>
    /// Turns plain `Reference` items in the project files back into `#r` directives at the top of
    /// submission scripts, undoing what `SaveToFileSystemAsync` wrote.
    /// </summary>
    public override async Task<Solution> LoadFromFileSystemAsync(Solution solution, FileInfo solutionFile)
    {
        var scriptProject = solution.GetProjectOrThrow(ScriptDocumentId.ProjectId);
        var containerProject = solution.GetProjectOrThrow(ContainerProjectId);

        var loadableProjects = scriptProject.GetProjectWithDependencies().Except(new[] { containerProject })
            .ToImmutableArray();
        var projectFiles = CsharpProjectMapper.MapProjectsOrThrow(solution, solutionFile,
            loadableProjects.Select(x => x.Id).ToArray());

        var resolvedSolution = solution;
        foreach (var resolvedProjectMapping in projectFiles.Select(x => x.Value))
        {
            // Projects the mapper could not match to a loaded project are skipped.
            if (resolvedProjectMapping.ResolvedProject is not { } project)
            {
                continue;
            }

            var projectFileInfo = resolvedProjectMapping.ProjectFileInfo;

            // Only references with a name, no `HintPath` and `Private` not set to true are kept,
            // which is the shape the save step writes. Ordering by `Id` gives a stable directive
            // order.
            var outputReferenceMappings = projectFileInfo
                .References
                .Where(x => !string.IsNullOrEmpty(x.Id))
                .Where(x => string.IsNullOrEmpty(x.HintPath) && x.Private != true)
                .Distinct()
                .OrderBy(x => x.Id)
                .ToImmutableArray();
            // Only submission projects get directives, and only when at least one reference
            // qualifies.
            if (outputReferenceMappings.Length > 0 && project.IsSubmission)
            {
                var directives = outputReferenceMappings
                    .Select(x => $"#r \"assemblyName: {x.Id}\"")
                    .JoinStrings(Environment.NewLine);

                var scriptDocument = project.Documents.First();
                Log.Debug($"Script document: {new { scriptDocument.Id, scriptDocument.Name, scriptDocument.FilePath }}");
                var scriptContent = await scriptDocument.GetTextAsync().ConfigureAwait(false);
                // With references `A` and `B` the script begins `#r "assemblyName: A"`, a new
                // line, then `#r "assemblyName: B"`, then `\r\n` and the original text. These
                // lines match the format `StripRDirectives` collects.
                var scriptContentWithSettings = SourceText.From($"{directives}\r\n{scriptContent}");

                resolvedSolution = resolvedSolution
                    .WithDocumentText(scriptDocument.Id, scriptContentWithSettings);
            }
        }

        return resolvedSolution;
    }

    /// <summary>
    /// Returns false with a null name when the regex does not match, after a warning; on success
    /// the captured text becomes the `AssemblyName`.
    /// </summary>
    private static bool TryParseReference(string reference, out AssemblyName assemblyPath)
    {
        var match = AssemblyNameReferenceParser.Match(reference);
        if (!match.Success)
        {
            Log.Warn("Unknown assembly reference format: " + reference);
            {
                assemblyPath = default;
                return default;
            }
        }

        assemblyPath = new AssemblyName(match.Groups["assemblyName"].Value);
        return true;
    }

    /// <summary>
    /// Processes the text one line at a time. A line is dropped and collected only when its trimmed
    /// start is `#r ` (any case) and the rest parses as an assembly name. Any other `#r` line, such
    /// as one with a file path, is kept as it is. Every kept line is rewritten with `AppendLine`,
    /// which uses `Environment.NewLine` and adds a trailing line break.
    /// </summary>
    private static SourceText StripRDirectives(SourceText input, out AssemblyName[] references)
    {
        if (input == null)
        {
            throw new ArgumentNullException(nameof(input));
        }

        var result = new StringBuilder();
        var collectedReferences = new List<AssemblyName>();
        using var reader = new StringReader(input.ToString());
        string line;

        while ((line = reader.ReadLine()) != null)
        {
            if (line.TrimStart().StartsWith("#r ", StringComparison.OrdinalIgnoreCase))
            {
                var trimmedLine = line.Trim();
                var prefixLength = "#r ".Length;
                // For `  #r "assemblyName: Foo.Bar"`, the line is trimmed and the `#r ` prefix is
                // cut off. Removing the outer quotes then leaves `assemblyName: Foo.Bar`, which
                // parses to `Foo.Bar`.
                if (TryParseReference(trimmedLine[prefixLength..].Trim('"'), out var assemblyPath))
                {
                    if (assemblyPath == null)
                    {
                        throw new FormatException("Failed to parse assembly name reference: " + line);
                    }

                    collectedReferences.Add(assemblyPath);
                    continue;
                }
            }

            result.AppendLine(line);
        }

        references = collectedReferences.ToArray();
        return SourceText.From(result.ToString());
    }

    /// <summary>
    /// The match is not anchored, so text around it is tolerated. The name may hold only letters,
    /// digits, underscores, dots and hyphens, so a comma or space ends it: `assemblyName :
    /// My-Lib.Core` captures `My-Lib.Core`.
    /// </summary>
    [GeneratedRegex(@"(assemblyName\s*\:)\s*(?'assemblyName'[\w\.\-]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled, "en-US")]
    private static partial Regex AssemblyNameParserRegex();
}
