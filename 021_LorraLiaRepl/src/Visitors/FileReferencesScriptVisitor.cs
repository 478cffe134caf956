/*
 * Handles script directives of the form #r "assemblyPath: <path>". During compilation,
 * ResolveReference turns such a directive into a metadata reference. BeforeCompilationAsync strips
 * the directives out of the script text and adds the referenced files to both the script project
 * and the container project. On save, the directives become MSBuild Reference items with a
 * HintPath in the project files of the script project and its dependencies, excluding the
 * container project. On load, those items are turned back into directives at the top of submission
 * scripts. StripRDirectives and the shared regex do the parsing for every path.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using LorraLia.Repl.MSBuild;
using LorraLia.Repl.Scaffolding;
using LorraLia.Repl.Services;
using Microsoft.Build.Construction;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using TordaLor;
using TordaLor.IO;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Visitors;

internal sealed partial class FileReferencesScriptVisitor : AuraScriptVisitorBase
{
    private static readonly IFluentLog Log = typeof(FileReferencesScriptVisitor).PrepareLogger();

    /// <summary>
    /// The match is not anchored, so text before "assemblyPath:" is allowed. The captured path runs
    /// over word characters, dots, "!", "-", "~", slashes, ":" and whitespace, so trailing spaces
    /// are part of it.
    /// </summary>
    private static readonly Regex FileReferenceParser = FileReferenceParserRegex();
    
    /// <summary>
    /// Used only in ResolveReference, as a name-based fallback for relative references that are not
    /// found as files.
    /// </summary>
    private readonly AssemblyReferencesScriptVisitor assemblyReferencesScriptVisitor;

    public FileReferencesScriptVisitor(
        DocumentId scriptDocumentId, 
        ProjectId containerProjectId,
        IMetadataReferencesCache metadataReferencesCache)
    {
        assemblyReferencesScriptVisitor = new AssemblyReferencesScriptVisitor(scriptDocumentId, containerProjectId, metadataReferencesCache).AddTo(Anchors);
        ScriptDocumentId = scriptDocumentId;
        ContainerProjectId = containerProjectId;
    }

    public DocumentId ScriptDocumentId { get; }
    public ProjectId ContainerProjectId { get; }

    /// <summary>
    /// Unparseable references give an empty array, and any exception is logged and also turned into
    /// an empty array, so resolution failures never reach the caller. For example, "assemblyPath:
    /// libs\Foo.dll" is not rooted, so it is probed as &lt;app base directory&gt;\libs\Foo.dll, and
    /// a hit yields exactly one reference.
    /// </summary>
    public override async Task<ImmutableArray<PortableExecutableReference>> ResolveReference(string reference, string? baseFilePath, MetadataReferenceProperties properties)
    {
        try
        {
            if (!TryParseReference(reference, out OSPath assemblyPath) || assemblyPath == null)
            {
                return ImmutableArray<PortableExecutableReference>.Empty;
            }

            var isRooted = Path.IsPathRooted(assemblyPath.FullName);
            var absolutePath = isRooted
                ? assemblyPath.FullName
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyPath.FullName);

            var assemblyFile = new FileInfo(absolutePath);
            Log.Debug($"Probing assembly path {absolutePath} (exists: {assemblyFile.Exists}, isRooted: {isRooted})"); 
            if (assemblyFile.Exists)
            {
                Log.Debug($"Resolving metadata from assembly file @ {assemblyFile}");
                var metadataReference = MetadataReferencesFactory.CreateMetadataReference(assemblyFile);
                return ImmutableArray<PortableExecutableReference>.Empty.AddRange(new[] { metadataReference });
            }

            // A relative value that is not an existing file is retried as an assembly name, e.g.
            // "assemblyPath: Foo.Bar" becomes AssemblyName "Foo.Bar". If the AssemblyName
            // constructor rejects the text, the catch below returns an empty array. Rooted paths
            // that are missing skip this step and are only logged.
            if (!isRooted)
            {
                var assemblyName = new AssemblyName(assemblyPath.FullName);
                var assemblyRef = await assemblyReferencesScriptVisitor.ResolveByAssemblyName(assemblyName).ConfigureAwait(false);
                if (!assemblyRef.IsDefaultOrEmpty)
                {
                    return assemblyRef;
                }
            }

            Log.Warn($"Referenced assembly not found @ {assemblyFile}");

            return ImmutableArray<PortableExecutableReference>.Empty;
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to resolve assembly reference " + reference, ex);
            return [];
        }
    }

    /// <summary>
    /// Directive paths are turned into FileInfo directly. A relative path is therefore resolved
    /// against the current working directory, not the application base directory used by
    /// ResolveReference. Missing files are logged and skipped, while the stripped script text is
    /// applied either way.
    /// </summary>
    public override async Task<Solution> BeforeCompilationAsync(Solution solution)
    {
        var scriptProject = solution.GetProjectOrThrow(ScriptDocumentId.ProjectId);
        var containerProject = solution.GetProjectOrThrow(ContainerProjectId);
        var script = scriptProject.Documents.Single();
        var rawText = await script.GetTextAsync().ConfigureAwait(false);
        var scriptText = StripRDirectives(rawText, out var assemblyPathReferences);
        
        var referenceList = new List<PortableExecutableReference>();
        foreach (var reference in assemblyPathReferences)
        {
            var assemblyFile = new FileInfo(reference.ToString());
            if (!File.Exists(assemblyFile.FullName))
            {
                Log.Warn("Assembly not found @ " + assemblyFile.FullName);
                continue;
            }

            var metadataReference = MetadataReferencesFactory.CreateMetadataReference(assemblyFile);
            referenceList.Add(metadataReference);
        }

        var result = solution;
        result = result.WithDocumentText(script.Id, scriptText, PreservationMode.PreserveValue);

        // The existing and the new references are merged into a set before being assigned. The
        // same list of new files goes to the script project and to the container project, so both
        // see the directive assemblies.
        var scriptProjectReferences = new IReadOnlyList<MetadataReference>[] { scriptProject.MetadataReferences, referenceList }
            .SelectMany(x => x)
            .ToImmutableHashSet();
        result = result.WithProjectMetadataReferences(scriptProject.Id, scriptProjectReferences);

        var containerProjectReferences = new IReadOnlyList<MetadataReference>[] { containerProject.MetadataReferences, referenceList }
            .SelectMany(x => x)
            .ToImmutableHashSet();
        result = result.WithProjectMetadataReferences(containerProject.Id, containerProjectReferences);

        return result;
    }
    
    /// <summary>
    /// Creates the target directory first. When the script has no assemblyPath directives, it
    /// returns the solution untouched and writes no project file. Otherwise the returned solution
    /// holds the stripped script text, and each affected project file on disk gets matching
    /// Reference items.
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
        var updatedText = StripRDirectives(scriptText, out var assemblyPathReferences);

        if (assemblyPathReferences.Length == 0)
        {
            Log.Debug($"Not assembly path references in {script}");
            return solution;
        }
        
        var result = solution;
        if (assemblyPathReferences.Length != 0)
        {
            Log.Debug($"Stripped directives from script text:\n\t" + assemblyPathReferences.DumpToTable("\n\t"));
            result = solution.WithDocumentText(script.Id, updatedText, PreservationMode.PreserveValue);
        }

        // The affected projects are the script project plus its dependencies, minus the container
        // project. The container is updated only in memory by BeforeCompilationAsync and never
        // written here.
        var projectsToUpdate = solution.GetProjectOrThrow(ScriptDocumentId.ProjectId).GetProjectWithDependencies()
            .Except(new[] { containerProject  })
            .ToImmutableArray();
        foreach (var project in projectsToUpdate)
        {
            var projectFile = GetProjectFile(targetDir, project);
            if (!Directory.Exists(projectFile.DirectoryName))
            {
                Directory.CreateDirectory(projectFile.DirectoryName);
            }

            Log.Debug($"Loading project file from {projectFile}, project: {project}");
            // An existing project file is opened and edited, so any other content it holds is
            // kept. A missing one starts as an empty project and is written out by the Save call
            // at the end of the loop.
            var projectRoot = projectFile.Exists
                ? ProjectRootElement.Open(projectFile.FullName)
                : ProjectRootElement.Create(); 
            if (projectRoot == null)
            {
                throw new ArgumentException($"Failed to open the project @ {projectFile} (exists: {projectFile.Exists})");
            }
            
            // Existing references with the same names are removed first, so repeated saves into an
            // existing project file replace them instead of appending further Reference items.
            foreach (var existing in projectRoot.Items.Where(x => x.ItemType == "Reference" && assemblyPathReferences.Any(y => string.Equals(Path.GetFileNameWithoutExtension(y.FullName), x.Include, StringComparison.OrdinalIgnoreCase))).ToArray())
            {
                var existingParent = existing.Parent;
                existingParent.RemoveChild(existing);
                // When removing a reference leaves its ItemGroup empty, the group itself is
                // removed as well. Without this, repeated saves would accumulate empty ItemGroup
                // elements.
                if (existingParent.Count == 0)
                {
                    existingParent.Parent?.RemoveChild(existingParent);
                }
            }

            // Each save adds one new ItemGroup. Include is the file name without its extension,
            // e.g. C:\libs\Foo.Bar.dll gives "Foo.Bar". Private is written as "false", which is
            // what LoadFromFileSystemAsync accepts when it reads the items back.
            var itemGroup = projectRoot.AddItemGroup();
            foreach (var assemblyRefPath in assemblyPathReferences)
            {
                var assemblyName = Path.GetFileNameWithoutExtension(assemblyRefPath.FullName);
                var reference = itemGroup.AddItem("Reference", assemblyName);
                reference.AddMetadata("HintPath", assemblyRefPath.FullName);
                reference.AddMetadata("Private", "false");
            }
            Log.Debug($"Saving changes back to {projectFile}");
            projectRoot.Save(projectFile.FullName);
        }

        return result;
    }

    /// <summary>
    /// Maps the script project and its dependencies, minus the container project, to their project
    /// files, and skips projects that did not resolve. Only submission projects have their script
    /// text changed.
    /// </summary>
    public override async Task<Solution> LoadFromFileSystemAsync(Solution solution, FileInfo solutionFile)
    {
        var scriptProject = solution.GetProjectOrThrow(ScriptDocumentId.ProjectId);
        var containerProject = solution.GetProjectOrThrow(ContainerProjectId);
        var projectsToUpdate = scriptProject.GetProjectWithDependencies()
            .Except(new[] { containerProject  })
            .ToImmutableArray();
        var mappedProjects = CsharpProjectMapper.MapProjectsOrThrow(solution, solutionFile, projectsToUpdate.Select(x => x.Id).ToArray());
        var result = solution;
        foreach (var project in mappedProjects.Select(x => x.Value))
        {
            var projectFileData = project.ProjectFileInfo;
            var resolvedProject = project.ResolvedProject;
            if (resolvedProject == null)
            {
                continue;
            }
            // Only items with both an Id and a HintPath, and with Private not set to true, are
            // turned back into directives. Distinct drops duplicates, and ordering by Id keeps the
            // generated directive lines stable across loads. For example, Id "Foo" with HintPath
            // C:\libs\Foo.dll becomes #r "assemblyPath: C:\libs\Foo.dll".
            var assemblyReferences = projectFileData.References
                .Where(x => !string.IsNullOrEmpty(x.Id) && !string.IsNullOrEmpty(x.HintPath) && x.Private != true)
                .Distinct()
                .OrderBy(x => x.Id)
                .ToImmutableArray();
            if (assemblyReferences.Length > 0 && resolvedProject.IsSubmission)
            {
                // The directive lines are joined with Environment.NewLine, but the separator
                // placed before the original script text is "\r\n".
                var directives = assemblyReferences.Select(x => $"#r \"assemblyPath: {x.HintPath}\"").JoinStrings(Environment.NewLine);
                var scriptDocument = resolvedProject.Documents.First();
                Log.Debug($"Script document: {new {scriptDocument.Id, scriptDocument.Name, scriptDocument.FilePath}}");
                var scriptText = await scriptDocument.GetTextAsync().ConfigureAwait(false);
                var updatedScriptText = SourceText.From($"{directives}\r\n{scriptText}");
                // Each loop pass builds on the result of the previous pass.
                result = result.WithDocumentText(scriptDocument.Id, updatedScriptText);
            }
        }
        
        return result;
    }

    /// <summary>
    /// Returns false and logs a warning when the text has no "assemblyPath:" part. On success, the
    /// named group "assemblyPath" becomes the path.
    /// </summary>
    private static bool TryParseReference(string reference, out OSPath assemblyPath)
    {
        var match = FileReferenceParser.Match(reference);
        if (!match.Success)
        {
            Log.Warn("Unknown assembly reference format: " + reference);
            assemblyPath = null;
            return false;
        }

        assemblyPath = new OSPath(match.Groups["assemblyPath"].Value);
        return true;
        
    }
    
    /// <summary>
    /// Works line by line. A line whose trimmed start is "#r " (case-insensitive) has that prefix
    /// and its surrounding quotes removed, e.g. #r "assemblyPath: C:\libs\Foo.dll" gives
    /// "assemblyPath: C:\libs\Foo.dll" and the path C:\libs\Foo.dll. Such lines are dropped from
    /// the output and collected. Other #r lines stay in the text, after a warning from
    /// TryParseReference. Rebuilding the text with AppendLine ends every line with
    /// Environment.NewLine, including the last one.
    /// </summary>
    private static SourceText StripRDirectives(SourceText input, out OSPath[] references)
    {
        if (input == null)
        {
            throw new ArgumentNullException(nameof(input));
        }

        var result = new StringBuilder();
        var assemblyReferences = new List<OSPath>();
        using (var sr = new StringReader(input.ToString()))
        {
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                if (line.TrimStart().StartsWith("#r ", StringComparison.OrdinalIgnoreCase))
                {
                    var str = line.Trim();
                    var prefixLength = "#r ".Length;
                    var directive = str.Substring(prefixLength, str.Length - prefixLength).Trim('"');
                    if (TryParseReference(directive, out var assemblyPath))
                    {
                        if (assemblyPath == null)
                        {
                            throw new FormatException("Failed to parse assembly reference: " + line);
                        }
                        assemblyReferences.Add(assemblyPath);
                        continue;
                    }
                }
                
                result.AppendLine(line);
            }

            references = assemblyReferences.ToArray();
            return SourceText.From(result.ToString());
        }
    }

    /// <summary>
    /// IgnoreCase together with the en-US culture makes the "assemblyPath" keyword match in any
    /// casing.
    /// </summary>
    [GeneratedRegex("(assemblyPath\\s*\\:)\\s*(?'assemblyPath'[\\w\\.\\!\\-\\~\\\\\\/\\:\\s]+)",
         RegexOptions.Compiled | RegexOptions.IgnoreCase, "en-US")]
    private static partial Regex FileReferenceParserRegex();
}
