/*
 * Handles NuGet package references for one script project and its container project inside a
 * Roslyn solution. Script text may carry `#r "nuget: Id, Version"` directives, which
 * StripRDirectives removes and parses into CsharpPackageReference values, while the container
 * keeps its list as a JSON array in an additional document called packages.g.config. Before
 * compilation, the directives are stripped, each package is resolved through the resolver, and the
 * resulting metadata references are attached to both projects. Saving writes PackageReference
 * items into project files, plus a NuGet.config and a solution folder entry; loading turns
 * project-file references back into directives at the top of the submission document.
 */
using System.Collections.Immutable;
using System.Reactive.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Build.Construction;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Shared.Extensions;
using Microsoft.CodeAnalysis.Text;
using NuGet.Versioning;
using Newtonsoft.Json;
using Unity;
using LorraLia.Shared.Services;
using LorraLia.Repl.MSBuild;
using LorraLia.Repl.Nuget;
using LorraLia.Repl.Scaffolding;
using LorraLia.Repl.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Visitors;

internal sealed partial class NugetScriptVisitor : AuraScriptVisitorBase
{
    private static readonly IFluentLog Log = typeof(NugetScriptVisitor).PrepareLogger();

    /// <summary>
    /// Built once and cached; TryParseReference is the only method that uses it.
    /// </summary>
    private static readonly Regex ReferenceParser = ReferenceParserRegex();

    /// <summary>
    /// Name of the additional document that holds the JSON list; four lookups match it with
    /// IsSamePath against each additional document's file path, and SetPackageReferences creates it
    /// when absent.
    /// </summary>
    private static readonly string PackagesFileName = "packages.g.config";

    private readonly INuGetResolver nugetResolver;
    private readonly IMetadataReferencesCache metadataReferencesCache;

    /// <summary>
    /// Ties the visitor to one script document and one container project; every method looks both
    /// up again in the solution it is given, through GetProjectOrThrow.
    /// </summary>
    public NugetScriptVisitor(
        DocumentId scriptDocumentId,
        ProjectId containerProjectId,
        INuGetResolver nugetResolver,
        IMetadataReferencesCache metadataReferencesCache)
    {
        this.nugetResolver = nugetResolver;
        this.metadataReferencesCache = metadataReferencesCache;
        ScriptDocumentId = scriptDocumentId;
        ContainerProjectId = containerProjectId;
    }

    public DocumentId ScriptDocumentId { get; }

    public ProjectId ContainerProjectId { get; }

    /// <summary>
    /// Turns one reference string into at most one metadata reference; every failure path logs a
    /// warning and returns an empty array.
    /// </summary>
    public override async Task<ImmutableArray<PortableExecutableReference>> ResolveReference(string reference, string baseFilePath, MetadataReferenceProperties properties)
    {
        try
        {
            if (!TryParseReference(reference, out var packageReference))
            {
                return ImmutableArray<PortableExecutableReference>.Empty;
            }
            
            if (string.IsNullOrEmpty(packageReference.Version))
            {
                Log.Warn($"Unsupported package - version is not set: {packageReference}");
                return ImmutableArray<PortableExecutableReference>.Empty;
            }

            // A package can yield several assemblies; only the first is returned here, and the
            // rest are logged and dropped.
            var resolved = await nugetResolver.ResolveReferences(packageReference).ConfigureAwait(false);
            if (resolved.Count <= 0)
            {
                Log.Warn($"Failed to resolve even one metadata reference for the package: {packageReference}");
                return ImmutableArray<PortableExecutableReference>.Empty;
            }
            var firstRef = resolved[0];
            if (resolved.Count > 1)
            {
                Log.Warn("Multiple packages referenced, this is not supported by CommonReferenceManager, will return only the first one: " + reference + "\n\t" + resolved.DumpToTable("\n\t"));
            }

            return ImmutableArray<PortableExecutableReference>.Empty.Add(firstRef);
        }
        catch (Exception e)
        {
            Log.Warn("Failed to resolve reference " + reference, e);
            return ImmutableArray<PortableExecutableReference>.Empty;
        }
    }

    /// <summary>
    /// Resolves packages one after another, awaiting each before the next, and appends their
    /// metadata references in input order; duplicates across packages are not removed here.
    /// </summary>
    public async Task<ImmutableArray<PortableExecutableReference>> RestorePackages(ImmutableArray<CsharpPackageReference> packageReferences)
    {
        var portableReferences = new List<PortableExecutableReference>();
        var packageReferencesWithDependencies = new HashSet<CsharpPackageReference>();
        foreach (var packageReference in packageReferences)
        {
            var resolved = await nugetResolver.ResolveReferences(packageReference).ConfigureAwait(false);
            portableReferences.AddRange(resolved);
            
            var packagesWithDependency = await nugetResolver.ResolvePackageWithDependencies(packageReference).ConfigureAwait(false);
            packageReferencesWithDependencies.AddAny(packagesWithDependency);
        }

        return portableReferences.ToImmutableArray();
    }

    /// <summary>
    /// The script project must hold exactly one document, because Single throws otherwise; only
    /// directives found in the script text are restored on this path.
    /// </summary>
    public override async Task<Solution> BeforeCompilationAsync(Solution solution)
    {
        var scriptProject = solution.GetProjectOrThrow(ScriptDocumentId.ProjectId);
        var containerProject = solution.GetProjectOrThrow(ContainerProjectId);

        var script = scriptProject.Documents.Single();
        var initialScriptText = await script.GetTextAsync().ConfigureAwait(false);
        // Directives are removed before restoring so the compiler never sees the `#r "nuget:..."`
        // lines, while their packages still arrive as metadata references.
        var updatedScriptText = StripRDirectives(initialScriptText, out var scriptReferences);
            
        var packages = await RestorePackages(scriptReferences.ToImmutableArray()).ConfigureAwait(false);

        // Concat followed by ToImmutableHashSet keeps each reference once when it is already on
        // the project; both projects get the same package set.
        return solution
            .WithDocumentText(script.Id, updatedScriptText)
            .WithProjectMetadataReferences(scriptProject.Id, scriptProject.MetadataReferences.Concat(packages).ToImmutableHashSet())
            .WithProjectMetadataReferences(containerProject.Id, containerProject.MetadataReferences.Concat(packages).ToImmutableHashSet());
    }

    /// <summary>
    /// Returns the solution with directives stripped from the script document if any were found;
    /// otherwise the input solution comes back unchanged.
    /// </summary>
    public override async Task<Solution> SaveToFileSystemAsync(Solution solution, DirectoryInfo targetDir)
    {
        if (!Directory.Exists(targetDir.FullName))
        {
            Directory.CreateDirectory(targetDir.FullName);
        }
        
        var scriptProject = solution.GetProjectOrThrow(ScriptDocumentId.ProjectId);
        var containerProject = solution.GetProjectOrThrow(ContainerProjectId);
        
        var scriptDocument = scriptProject.Documents.Single();
        var scriptText = await scriptDocument.GetTextAsync().ConfigureAwait(false);
        var updatedScriptText = StripRDirectives(scriptText, out var strippedReferences);
        
        var finalSolution = solution;
        // Leaves the document text alone when nothing was stripped, so a script without directives
        // keeps its original SourceText.
        if (strippedReferences.Length > 0)
        {
            Log.Debug($"Stripped directives from script text:\n\t{strippedReferences.DumpToTable("\n\t")}");
        
            finalSolution = solution.WithDocumentText(scriptDocument.Id, updatedScriptText);
        }

        var allProjects = solution
            .GetProjectOrThrow(ScriptDocumentId.ProjectId)
            .GetProjectWithDependencies()
            .Except(new []{containerProject})
            .ToImmutableArray();

        foreach (var project in allProjects)
        {
            var projectFile = GetProjectFile(targetDir, project);
            // Creates the project's folder first so Save has somewhere to write the file.
            if (!Directory.Exists(projectFile.DirectoryName))
            {
                Directory.CreateDirectory(projectFile.DirectoryName);
            }
            
            Log.Debug($"Loading project file from {projectFile}, project: {project}");
            // An existing project file is opened so its other content survives; otherwise an empty
            // project element is built.
            var projectXml = projectFile.Exists ? ProjectRootElement.Open(projectFile.FullName) : ProjectRootElement.Create();
            if (projectXml == null)
            {
                throw new ArgumentException($"Failed to open the project @ {projectFile} (exists: {projectFile.Exists})");
            }

            // For the script project, the container's JSON list is read in place of its own, and
            // only the script project also gets the stripped directives. Example: container JSON
            // {A 1.0}, script `#r "nuget: B, 2.0"` → the script project file lists A and B, and
            // another project lists only its own JSON entries.
            var packageReferences = GetPackageReferencesFromConfig(finalSolution, project.Id == scriptProject.Id ? containerProject.Id : project.Id);
            var srcReferences = project.Id == scriptProject.Id ? strippedReferences : Enumerable.Empty<CsharpPackageReference>();
            
            var allPackageReferences = packageReferences.Concat(srcReferences).ToImmutableArray();
            // Projects without references are left untouched, and no file is saved for them.
            if (allPackageReferences.Length <= 0)
            {
                Log.Debug($"Project does not have any package references, skipping it: {project}");
                continue;
            }
            
            Log.Debug($"Project {project} has {allPackageReferences.Length} package references:\n\t{allPackageReferences.Select(x => new {x.Id, x.Version}).DumpToTable("\n\t")}");

            // Existing references with the same ids are removed first, so saving into a folder whose
            // project file already holds references replaces them instead of adding them again.
            foreach (var existing in projectXml.Items.Where(x => x.ItemType == "PackageReference" && allPackageReferences.Any(y => string.Equals(y.Id, x.Include, StringComparison.OrdinalIgnoreCase))).ToArray())
            {
                // Emptied item groups are removed too, so repeated saves do not pile up empty
                // ItemGroup elements.
                var existingParent = existing.Parent;
                existingParent.RemoveChild(existing);
                if (existingParent.Count == 0)
                {
                    existingParent.Parent?.RemoveChild(existingParent);
                }
            }

            // A fresh ItemGroup holds every reference; the third AddMetadata argument writes
            // Version as an attribute, giving `<PackageReference Include="A" Version="1.0" />`.
            var itemGroup = projectXml.AddItemGroup();
            
            foreach (var packageRef in allPackageReferences)
            {
                itemGroup
                    .AddItem("PackageReference", packageRef.Id)
                    .AddMetadata("Version", packageRef.Version, true);
            }

            Log.Debug($"Saving changes back to {projectFile}");
            projectXml.Save(projectFile.FullName);
        }

        // NuGet.config is rewritten on every save; the solution entry pointing at it is added only
        // once.
        await SaveNuGetConfig(targetDir).ConfigureAwait(false);
        
        UpdateSolutionWithNuGet(targetDir, scriptProject);

        return finalSolution;
    }

    /// <summary>
    /// Maps the script project and its dependencies, minus the container, onto project files, then
    /// rebuilds directives for submission projects. Non-submission projects and unmapped projects
    /// are returned unchanged.
    /// </summary>
    public override async Task<Solution> LoadFromFileSystemAsync(Solution solution, FileInfo solutionFile)
    {
        var project = solution.GetProjectOrThrow(ScriptDocumentId.ProjectId);
        var containerProject = solution.GetProjectOrThrow(ContainerProjectId);
        var allProjects = project
            .GetProjectWithDependencies()
            .Except(new []{containerProject})
            .ToImmutableArray();
        
        var projectIds = CsharpProjectMapper.MapProjectsOrThrow(solution, solutionFile, allProjects.Select(x => x.Id).ToArray());

        var latestSolution = solution;
        foreach (var mapping in projectIds.Select(x => x.Value))
        {
            if (mapping.ResolvedProject == null)
            {
                continue;
            }
            
            var csharpProjectFileInfo = mapping.ProjectFileInfo;
            var resolvedProject = mapping.ResolvedProject;
            // Drops entries missing an id or version and the SDK reference, removes duplicates,
            // and sorts by Id so the generated directive block has a stable order.
            var packageReferences = csharpProjectFileInfo.PackageReferences
                .Where(x => !string.IsNullOrEmpty(x.Id) && !string.IsNullOrEmpty(x.Version))
                .Where(x => x.IsLorraLiaSdkReference() == false)
                .Distinct()
                .OrderBy(x => x.Id)
                .ToImmutableArray();
            
            if (packageReferences.Length > 0 && resolvedProject.IsSubmission)
            {
                // Each reference becomes a directive in the form the regex accepts. Example: B 2.0
                // and A 1.0 give `#r "nuget: A, 1.0"` then `#r "nuget: B, 2.0"`, which
                // StripRDirectives can strip again.
                var directives = packageReferences.Select(x => $"#r \"nuget: {x.Id}, {x.Version}\"").JoinStrings(Environment.NewLine);
                // Uses the first document, whereas the other methods require exactly one through
                // Single.
                var scriptDocument = resolvedProject.Documents.First();
                Log.Debug($"Script document: {new {scriptDocument.Id, scriptDocument.Name, scriptDocument.FilePath}}");
                    
                var text = await scriptDocument.GetTextAsync().ConfigureAwait(false);
                    
                // The directive lines are joined with Environment.NewLine, but the block is
                // separated from the original text by a literal CRLF.
                var scriptDocumentDirectives = SourceText.From($"{directives}\r\n{text}");
                latestSolution = latestSolution
                    .WithDocumentText(scriptDocument.Id, scriptDocumentDirectives);
            }
        }
            
        return latestSolution;
    }

    public IObservable<ImmutableArray<CsharpPackageReference>> ListenToChanges(Workspace workspace)
    {
        var project = workspace.CurrentSolution.GetProjectOrThrow(ContainerProjectId);
        // Looked up once, when the method is called; a null id matches no document event, so a
        // packages document added later is not tracked by the document branch.
        var packagesDocumentId = project.AdditionalDocuments.FirstOrDefault(x => PackagesFileName.IsSamePath(x.GetFilePath()))?.Id;
        return workspace
            .WhenChanged()
            .Where(x =>
            {
                // Whole-solution changes always pass; project reloads pass only for the script or
                // container project; document and additional-document events pass only for the
                // script document or the packages document; every other kind is dropped.
                switch (x.Kind)
                {
                    case WorkspaceChangeKind.SolutionChanged:
                    case WorkspaceChangeKind.SolutionReloaded:
                        return true;
                    case WorkspaceChangeKind.ProjectReloaded:
                        if (x.ProjectId == ScriptDocumentId.ProjectId || x.ProjectId == ContainerProjectId)
                        {
                            return true;
                        }

                        break;
                    case WorkspaceChangeKind.DocumentAdded:
                    case WorkspaceChangeKind.DocumentRemoved:
                    case WorkspaceChangeKind.DocumentReloaded:
                    case WorkspaceChangeKind.DocumentChanged:
                    case WorkspaceChangeKind.DocumentInfoChanged:
                    case WorkspaceChangeKind.AdditionalDocumentAdded:
                    case WorkspaceChangeKind.AdditionalDocumentRemoved:
                    case WorkspaceChangeKind.AdditionalDocumentReloaded:
                    case WorkspaceChangeKind.AdditionalDocumentChanged:
                        if (x.DocumentId == ScriptDocumentId || x.DocumentId == packagesDocumentId)
                        {
                            return true;
                        }

                        break;
                }

                return false;
            }).Select(x => GetPackageReferences(x.NewSolution));
    }

    /// <summary>
    /// Returns the container's JSON entries first, followed by the script's directives, without
    /// deduplication; it blocks on the script text through Result.
    /// </summary>
    public ImmutableArray<CsharpPackageReference> GetPackageReferences(Solution solution)
    {
        var script = solution.GetProjectOrThrow(ScriptDocumentId.ProjectId);
        var containerProject = solution.GetProjectOrThrow(ContainerProjectId);
        var containerPackages = containerProject.AdditionalDocuments.FirstOrDefault(x => PackagesFileName.IsSamePath(x.GetFilePath()));
        // A missing packages document is read as an empty string, which LoadFromJson turns into an
        // empty array.
        var containerReferences = LoadFromJson(containerPackages == null ? string.Empty : containerPackages.GetTextSynchronously().ToString());
        
        StripRDirectives(script.Documents.Single().GetTextAsync().Result, out var scriptReferences);

        return containerReferences.AddRange(scriptReferences);
    }

    /// <summary>
    /// Writes the list only into the container's JSON document; script directives and metadata
    /// references stay as they are.
    /// </summary>
    public Solution SetPackageReferences(Solution solution, ImmutableArray<CsharpPackageReference> packageReferences)
    {
        return SetPackageReferences(metadataReferencesCache, solution, ContainerProjectId, packageReferences);
    }

    /// <summary>
    /// Writes fixed content into NuGet.config in the target folder, replacing any existing file.
    /// </summary>
    private static async Task SaveNuGetConfig(DirectoryInfo targetDir)
    {
        var nugetConfig = 
        """
        <?xml version="1.0" encoding="utf-8"?>
        <configuration>
          <packageSources>
            <add key="LorraLiaPackages" value="https://packages.example/v3/index.json" allowInsecureConnections="true" />
          </packageSources>
          <activePackageSource>
            <!-- this tells that all of them are active -->
            <add key="All" value="(Aggregate source)" />
          </activePackageSource>
        </configuration>
        """;
        var configPath = targetDir.GetFileInfo("NuGet.config");
        await File.WriteAllTextAsync(configPath.FullName, nugetConfig).ConfigureAwait(false);
    }

    /// <summary>
    /// Serialized as a plain JSON array, the shape LoadFromJson reads back.
    /// </summary>
    private static string SaveToJson(ImmutableArray<CsharpPackageReference> packageReferences)
    {
        return JsonConvert.SerializeObject(packageReferences.ToArray());
    }

    /// <summary>
    /// Example: "nuget: Newtonsoft.Json, 13.0.1" gives Id "Newtonsoft.Json" and Version "13.0.1".
    /// The match is not anchored, and a missing or unparsable version makes the method return false
    /// even though packageReference was already filled in.
    /// </summary>
    private static bool TryParseReference(string reference, out CsharpPackageReference packageReference)
    {
        var match = ReferenceParser.Match(reference);
        if (!match.Success)
        {
            Log.Warn("Unknown reference format: " + reference);
            packageReference = default;
            return false;
        }

        packageReference = new CsharpPackageReference
        {
            Id = match.Groups["packadeId"].Value,
            Version = match.Groups["packageVersion"].Success ? match.Groups["packageVersion"].Value : null
        };

        if (!NuGetVersion.TryParse(packageReference.Version, out var parsedVersion))
        {
            Log.Warn($"NuGet package '{packageReference.Id}' version is not valid '{packageReference.Version}': {reference}");
            return false;
        }

        return true;
    }

    private static void UpdateSolutionWithNuGet(DirectoryInfo targetDir, Project scriptProject)
    {
        // The solution file is named after the script project. An Additional folder with a fresh
        // GUID is appended only if one is not already present.
        var solutionFile = targetDir.GetFileInfo(scriptProject.Name + ".sln");
        var solution = solutionFile.Exists 
            ? CSharpSolutionFileInfo.LoadFrom(solutionFile)
            : new CSharpSolutionFileInfo();

        // Both the name and the folder project type id must match for the entry to count; only
        // when no such entry exists is one appended and the file saved.
        if (solution.Projects.Any(x => x.Name == "Additional" && Equals(x.ProjectTypeId, CSharpSolutionFileInfo.AdditionalFolderSolutionProjectTypeId)))
        {
            return;
        }
        
        var newSolution = solution with
        {
            Projects = solution.Projects.AddRange(new[]
            {
                new CSharpSolutionProjectInfo
                {
                    Name = "Additional",
                    FilePath = "Additional",
                    Id = Guid.NewGuid(),
                    ProjectTypeId = CSharpSolutionFileInfo.AdditionalFolderSolutionProjectTypeId,
                    Sections = new[]
                    {
                        new CSharpSolutionProjectSection
                        {
                            // A preProject SolutionItems section listing NuGet.config, the file
                            // SaveNuGetConfig writes beside the solution.
                            Name = "SolutionItems", Value = "preProject",
                            Values = new[] {new CSharpSolutionKvp {Name = "NuGet.config", Value = "NuGet.config"}}.ToImmutableArray()
                        }
                    }.ToImmutableArray()
                }
            })
        };
        newSolution.Save(solutionFile);
    }
    
    /// <summary>
    /// Reads the JSON list of a non-submission project and returns an empty list when the packages
    /// document is absent; a submission project raises ArgumentException.
    /// </summary>
    private static ImmutableArray<CsharpPackageReference> GetPackageReferencesFromConfig(Solution solution, ProjectId projectId)
    {
        var project = solution.GetProjectOrThrow(projectId);
        if (project.IsSubmission)
        {
            throw new ArgumentException($"Project is a submission, must be container: {project}");
        }

        var document = project.AdditionalDocuments.FirstOrDefault(x => PackagesFileName.IsSamePath(x.GetFilePath()));
        var packageRefs = LoadFromJson(document == null ? string.Empty : document.GetTextSynchronously().ToString());
        return packageRefs;
    }

    /// <summary>
    /// Works line by line: lines whose trimmed start is "#r " (in any case) and that parse as NuGet
    /// references are dropped and collected, while every other line, including `#r "System.dll"`,
    /// is kept. Example: `#r "nuget: A, 1.0"` plus `Run();` yields references [A 1.0] and the text
    /// `Run();` with a newline.
    /// </summary>
    private static SourceText StripRDirectives(SourceText input, out CsharpPackageReference[] references)
    {
        if (input == null)
        {
            throw new ArgumentNullException(nameof(input));
        }

        var sb = new StringBuilder();
        var stripped = new List<CsharpPackageReference>();
        using (var stringReader = new StringReader(input.ToString()))
        {
            string inputLine;
            while ((inputLine = stringReader.ReadLine()) is not null)
            {
                // Lines processing
                if (inputLine.TrimStart().StartsWith("#r ", StringComparison.OrdinalIgnoreCase))
                {
                    var directive = inputLine.Trim();
                    var removePrefixLength = "#r ".Length;
                    // Trim('"') strips the quotes at both ends, so `#r "nuget: A, 1.0"` becomes
                    // `nuget: A, 1.0`.
                    var withoutPrefix = directive.Substring(removePrefixLength, directive.Length - removePrefixLength).Trim('"');
                    if (TryParseReference(withoutPrefix, out var reference))
                    {
                        if (string.IsNullOrWhiteSpace(reference.Version) || string.IsNullOrWhiteSpace(reference.Version))
                        {
                            throw new FormatException("Failed to parse directive reference: " + inputLine);
                        }
                        
                        stripped.Add(reference);
                        continue;
                    }
                }

                // AppendLine re-terminates every kept line with Environment.NewLine, so line
                // endings are normalised and a final newline is added even when the input had
                // none.
                sb.AppendLine(inputLine);
            }

            references = stripped.ToArray();
            return SourceText.From(sb.ToString());
        }
    }
    
    /// <summary>
    /// Sets the project's package references. The package references are stored JSON-encoded within an AdditionalDocument.
    /// </summary>
    private static Solution SetPackageReferences(
        IMetadataReferencesCache metadataReferencesCache,
        Solution solution,
        ProjectId projectId,
        ImmutableArray<CsharpPackageReference> packageReferences)
    {
        // Replaces the whole stored list rather than merging with it; the packages document is
        // created on first use.
        var project = solution.GetProjectOrThrow(projectId);

        var serialized = SaveToJson(packageReferences);

        var document = project.AdditionalDocuments.FirstOrDefault(x => PackagesFileName.IsSamePath(x.GetFilePath()));
        if (document == null)
        {
            // The new document is added with a null file path and named after PackagesFileName.
            solution = project
                .AddAdditionalDocument(PackagesFileName, serialized, filePath: null)
                .Project.Solution;
        }
        else
        {
            solution = document
                .WithText(SourceText.From(serialized))
                .Project.Solution;
        }

        return solution;
    }

    /// <summary>
    /// Null or empty text and a JSON literal `null` both give an empty array; malformed JSON throws
    /// from JsonConvert.
    /// </summary>
    private static ImmutableArray<CsharpPackageReference> LoadFromJson(string json)
    {
        var deserialized = string.IsNullOrEmpty(json)
            ? Array.Empty<CsharpPackageReference>()
            : JsonConvert.DeserializeObject<CsharpPackageReference[]>(json);

        if (deserialized == null)
        {
            return ImmutableArray<CsharpPackageReference>.Empty;
        }

        return deserialized.ToImmutableArray();
    }

    /// <summary>
    /// Accepts "nuget" with an optional colon spacing, in any case, then an id made of word
    /// characters, dots, '!' and '-', an optional comma, and an optional version made of word
    /// characters, dots and commas. The group names packadeId and packageVersion are the ones
    /// TryParseReference reads.
    /// </summary>
    [GeneratedRegex("(nuget\\s*\\:)\\s*(?<packadeId>[\\w\\.\\!\\-]+),?\\s*(?<packageVersion>[\\w\\.\\,]+)?", RegexOptions.Compiled | RegexOptions.IgnoreCase, "en-US")]
    private static partial Regex ReferenceParserRegex();
}
