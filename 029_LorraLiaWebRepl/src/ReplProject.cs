/*
 * Keeps a Roslyn AdhocWorkspace project in step with reactive caches of code files, metadata
 * references, assemblies and global usings, and compiles that project into assembly bytes. The
 * constructor subscribes to each cache. File changes replace workspace documents under a lock, and
 * reference changes add or remove metadata references. Global using changes rewrite a generated
 * read-only imports file, and added assemblies are resolved into references. Compile works on an
 * immutable copy of the current solution and can infer references from the namespaces the code
 * uses. It translates Razor documents in two passes, and on success it runs the emitted bytes
 * through each weaver in order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using LorraLia.Web.Repl.Scaffolding;
using LorraLia.Web.Repl.Services;
using LorraLia.Web.Repl.Shared;
using LorraLia.Web.Repl.Shared.Scaffolding;
using LorraLia.Web.Repl.Weavers;
using Microsoft.AspNetCore.Razor.Language;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Host.Mef;
using Microsoft.CodeAnalysis.Razor;
using Microsoft.CodeAnalysis.Text;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace LorraLia.Web.Repl
{
    /// <summary>
    /// The Files cache is the entry point for source. Every add, update or remove in it reaches the
    /// workspace only through the subscription in the constructor, so callers never edit the
    /// workspace directly.
    /// </summary>
    public sealed class ReplProject : DisposableReactiveObjectWithLogger, IReplProject
    {
        private readonly CompositionHost compositionHost;
        private readonly CSharpCompilationOptions compilationOptions;
        private readonly RazorConfiguration configuration;
        private readonly MefHostServices hostServices;
        private readonly CSharpParseOptions parseOptions;
        private readonly AdhocWorkspace workspace;
        /// <summary>
        /// Serializes each read, modify and ApplyChanges sequence on the workspace. Without it, two
        /// changes could both start from the same CurrentSolution, and one would overwrite the
        /// other.
        /// </summary>
        private readonly NamedLock workspaceLock;

        public const string DefaultRootNamespace = "LorraLia.Web.Repl.Component";
        
        /// <summary>
        /// Base directory given to the virtual Razor project items. Razor file names are appended
        /// to it to form their physical paths.
        /// </summary>
        private const string WorkingDirectory = "/LorraLia.Repl.Temp/";

        /// <summary>
        /// True by default, so Compile scans the code for namespaces and adds matching references
        /// unless a caller turns this off.
        /// </summary>
        private bool referenceFromCode = true;

        private string name;

        /// <summary>
        /// Only Compile increments this value, once per call. It is appended to the name, so each
        /// compile gets its own project and assembly name, for example "Repl_x#3".
        /// </summary>
        private long revision;
        /// <summary>
        /// Keyed by DocumentId, so it holds at most one entry per document.
        /// </summary>
        private readonly SourceCache<ReferencesFromSourceCodeInfo, DocumentId> referencesByDocumentId = new SourceCache<ReferencesFromSourceCodeInfo, DocumentId>(x => x.DocumentId);
        /// <summary>
        /// Per-document cache of the namespaces found in the code, stamped with the syntax version
        /// they were read from. Compile rescans only the documents whose version has changed.
        /// </summary>
        private readonly SourceCache<NamespacesFromSourceCodeInfo, DocumentId> namespacesByDocumentId = new SourceCache<NamespacesFromSourceCodeInfo, DocumentId>(x => x.DocumentId);
        /// <summary>
        /// Id of the read-only "_Imports.g.cs" document, whose content is rebuilt from GlobalUsing.
        /// </summary>
        public DocumentId CsharpImportsDocumentId { get; }

        /// <summary>
        /// Builds a MEF container from Roslyn's default host assemblies, so the workspace gets the
        /// standard C# services.
        /// </summary>
        public ReplProject()
            : this(new ContainerConfiguration()
                .WithAssemblies(MefHostServices.DefaultAssemblies)
                .CreateContainer())
        {
        }

        public ReplProject(CompositionHost compositionHost)
        {
            // Library output, Release optimization, non-deterministic build, nullable disabled and
            // only public metadata imported. CS1701 and CS1702, the assembly-version unification
            // warnings, are suppressed so that mismatched reference versions do not clutter
            // diagnostics.
            compilationOptions = new CSharpCompilationOptions(
                outputKind: OutputKind.DynamicallyLinkedLibrary,
                reportSuppressedDiagnostics: false,
                moduleName: null,
                mainTypeName: null,
                scriptClassName: null,
                usings: null,
                optimizationLevel: OptimizationLevel.Release,
                checkOverflow: false,
                allowUnsafe: false,
                cryptoKeyContainer: null,
                cryptoKeyFile: null,
                cryptoPublicKey: default(ImmutableArray<byte>),
                delaySign: null,
                platform: Platform.AnyCpu,
                generalDiagnosticOption: ReportDiagnostic.Default,
                warningLevel: 4,
                specificDiagnosticOptions: new[]
                {
                    new KeyValuePair<string, ReportDiagnostic>("CS1701", ReportDiagnostic.Suppress),
                    new KeyValuePair<string, ReportDiagnostic>("CS1702", ReportDiagnostic.Suppress)
                },
                concurrentBuild: false,
                deterministic: false,
                xmlReferenceResolver: null,
                sourceReferenceResolver: null,
                metadataReferenceResolver: null,
                assemblyIdentityComparer: null,
                strongNameProvider: null,
                publicSign: false,
                metadataImportOptions: MetadataImportOptions.Public,
                nullableContextOptions: NullableContextOptions.Disable);
            // Razor uses the latest language version with the "Blazor" configuration name and no
            // extensions. Parsing uses the Preview C# language version.
            configuration = RazorConfiguration.Create(RazorLanguageVersion.Latest, "Blazor", Array.Empty<RazorExtension>());
            parseOptions = new CSharpParseOptions(LanguageVersion.Preview);
            // Keyed by DocumentId, so a CodeFile with an existing id replaces the earlier entry
            // instead of adding a second document.
            Files = new SourceCache<CodeFile, DocumentId>(x => x.DocumentId);
            GlobalUsing = new SourceCache<string, string>(x => x);
            // References are keyed by the reference instance itself. AssemblyReferences are keyed
            // by the assembly's FullName, so adding the same assembly twice keeps one entry.
            References = new SourceCache<MetadataReference, MetadataReference>(x => x);
            AssemblyReferences = new SourceCache<Assembly, string>(x => x.FullName);
            Weavers = new SourceList<IReplAssemblyWeaver>();

            this.compositionHost = compositionHost;
            hostServices = MefHostServices.Create(compositionHost);
            workspace = new AdhocWorkspace(hostServices, "Custom");
            // Random 16-character alphanumeric name. It also becomes the project name, the
            // assembly name and part of the lock name.
            Name = "Repl_" + shortid.ShortId.Generate(new shortid.Configuration.GenerationOptions()
            {
                Length = 16,
                UseNumbers = true,
                UseSpecialCharacters = false
            });
            // The lock name is fixed from the initial Name. Setting Name later does not rename the
            // lock.
            workspaceLock = new NamedLock($"WorkspaceLock#{Name}");
            // Log lines get this object's ToString as a suffix, which FormatToString fills with
            // Name and Revision.
            Log.AddSuffix(ToString);

            // Installed by default and run on every successful compile after emit.
            Weavers.Add(new AddNotifyPropertyChangedAssemblyWeaver());
            
            ProjectInfo projectInfo = ProjectInfo.Create(
                    id: ProjectId.CreateNewId(),
                    version: VersionStamp.Default,
                    name: Name,
                    assemblyName: Name,
                    language: LanguageNames.CSharp)
                .WithParseOptions(parseOptions)
                .WithDefaultNamespace(DefaultRootNamespace)
                .WithCompilationOptions(compilationOptions);

            Project project = workspace.AddProject(projectInfo);

            ProjectId = project.Id;

            // The imports entry is added to Files before the subscription below. When Connect is
            // subscribed, DynamicData replays existing items as Add changes, so this document
            // reaches the workspace through the same path as every other file.
            CsharpImportsDocumentId = DocumentId.CreateNewId(ProjectId);
            
            // Starts empty and is marked read-only. The GlobalUsing subscription replaces its
            // content whenever a using is added or removed.
            Files.AddOrUpdate(new CodeFile
            {
                Content = "",
                FullPath = "_Imports.g.cs",
                IsReadOnly = true,
                DocumentId = CsharpImportsDocumentId,
            });
            
            Files
                .Connect(predicate: null, suppressEmptyChangeSets: true)
                .ForEachChange(change =>
                {
                    // Read-only files, such as the generated imports, are not logged. The imports
                    // file is rewritten on every using change.
                    if (!change.Current.IsReadOnly)
                    {
                        Log.Debug($"File change: {new {change.Reason, change.Key, change.Current.FullPath, PreviousFile = change.Previous.HasValue ? change.Previous.Value.FullPath : string.Empty}}");    
                    }
                    switch (change.Reason)
                    {
                        case ChangeReason.Add:
                        case ChangeReason.Update:
                            // Both checks ensure the document belongs to this workspace project. A
                            // foreign or missing id would otherwise reach AddDocument.
                            var added = change.Current;
                    if (added.DocumentId == null)
                    {
                        throw new ArgumentException($"DocumentId must be specified, but was not in {added}");
                    }
                    if (added.DocumentId.ProjectId != ProjectId)
                    {
                        throw new ArgumentException($"ProjectId differs from expected {ProjectId}, actual: {added.DocumentId.ProjectId}");
                    }

                    // An update is applied as a removal followed by an add with the same
                    // DocumentId. AddDocument therefore never meets an id that is already present.
                    // Both steps sit inside one lock so no other change can interleave.
                    Document previousVersion;
                    Solution newSolution;
                    using (workspaceLock.Enter())
                    {
                        previousVersion = GetDocument(added.DocumentId);
                        if (previousVersion != null)
                        {
                            var solutionWithoutPrevious = workspace.CurrentSolution.RemoveDocument(previousVersion.Id);
                            workspace.ApplyChanges(solutionWithoutPrevious);
                        }

                        newSolution = workspace.CurrentSolution.AddDocument(added.DocumentId, added.FullPath, SourceText.From(added.Content));
                        workspace.ApplyChanges(newSolution);
                    }

                            return;
                        case ChangeReason.Remove:
                            // For a Remove change, Current holds the item that was removed from
                            // the cache.
                            var removed = change.Current;
                            if (removed.DocumentId == null)
                            {
                                throw new ArgumentException($"DocumentId must be specified, but was not in {removed}");
                            }
                            if (removed.DocumentId.ProjectId != ProjectId)
                            {
                                throw new ArgumentException($"ProjectId differs from expected {ProjectId}, actual: {removed.DocumentId.ProjectId}");
                            }
                            using (workspaceLock.Enter())
                            {
                                var existingVersion = GetDocument(removed.DocumentId);
                                // A document already absent from the workspace is skipped, so a
                                // duplicate removal has no effect.
                                if (existingVersion != null)
                                {
                                    var solutionWithoutPrevious = workspace.CurrentSolution.RemoveDocument(existingVersion.Id);
                                    workspace.ApplyChanges(solutionWithoutPrevious);
                                }
                            }
                            return;
                        default:
                            // Reasons other than Add, Update and Remove, such as Refresh or Moved,
                            // throw inside the subscription.
                            throw new ArgumentOutOfRangeException(nameof(change), change, $"Unsupported reason: {change.Reason}, change: {change}");
                    }
                })
                .Subscribe()
                .AddTo(Anchors);

            References
                .Connect(predicate: null, suppressEmptyChangeSets: true)
                .ForEachChange(change =>
                {
                    switch (change.Reason)
                    {
                        case ChangeReason.Add:
                        case ChangeReason.Update:
                            var metadata = change.Current;
                            using (workspaceLock.Enter())
                            {
                                // An existing equal reference is removed before adding, so the
                                // project never lists the same reference twice. Project reads the
                                // workspace's CurrentSolution each time, so this must run inside
                                // the lock.
                                var projectWithoutCurrent = Project.MetadataReferences.Contains(metadata) ? Project.RemoveMetadataReference(metadata) : Project;
                                var newSolution = projectWithoutCurrent.AddMetadataReference(metadata).Solution;
                                workspace.ApplyChanges(newSolution);
                            }

                            return;
                        case ChangeReason.Remove:
                            using (workspaceLock.Enter())
                            {
                                var newSolution = Project.RemoveMetadataReference(change.Current).Solution;
                                workspace.ApplyChanges(newSolution);
                            }
                            return;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(change), change, $"Unsupported reason: {change.Reason}, change: {change}");
                    }
                })
                .Subscribe()
                .AddTo(Anchors);

            // Any change rebuilds the whole imports file from every current item. For example,
            // {"System", "System.Linq"} becomes "global using System;" and "global using
            // System.Linq;" on separate lines. The Files update then flows through the Files
            // subscription, which replaces the document.
            GlobalUsing
                .Connect(predicate: null, suppressEmptyChangeSets: true)
                .ForEachChange(change =>
                {
                    var result = GlobalUsing.Items.Select(x => $"global using {x};").JoinStrings(Environment.NewLine);
                    // Relies on the imports entry that the constructor added to Files.
                    var previous = Files.Lookup(CsharpImportsDocumentId).Value;
                    Files.AddOrUpdate(previous with {Content = result});
                })
                .Subscribe()
                .AddTo(Anchors);
            
            // Only additions are handled. Removing an assembly from this cache leaves its resolved
            // metadata references in References.
            AssemblyReferences
                .Connect(predicate: null, suppressEmptyChangeSets: true)
                .OnItemAdded(assembly =>
                {
                    var metadataReferences = IMetadataReferencesCache.Instance.Resolve(new[] { assembly });
                    References.AddOrUpdate(metadataReferences);
                })
                .Subscribe()
                .AddTo(Anchors);
        }

        public ParseOptions ParseOptions => parseOptions;

        public ISourceCache<CodeFile, DocumentId> Files { get; }

        public ISourceCache<string, string> GlobalUsing { get; }

        public ISourceCache<MetadataReference, MetadataReference> References { get; }
        
        public ISourceCache<Assembly, string> AssemblyReferences { get; }
        
        public ISourceList<IReplAssemblyWeaver> Weavers { get; }

        /// <summary>
        /// Read by Compile to decide whether namespace-based reference inference runs.
        /// </summary>
        public bool ReferenceFromCode
        {
            get => referenceFromCode;
            set
            {
                if (referenceFromCode == value)
                {
                    return;
                }
                referenceFromCode = value;
                RaisePropertyChanged(nameof(ReferenceFromCode));
            }
        }

        public ProjectId ProjectId { get; }

        /// <summary>
        /// Re-read from the workspace's CurrentSolution on every access, so it reflects the latest
        /// ApplyChanges. It throws if the project is missing.
        /// </summary>
        public Project Project => workspace.CurrentSolution.GetProjectOrThrow(ProjectId);

        /// <summary>
        /// Compile uses Name for the per-revision project and assembly name. Changing Name does not
        /// rename the workspace project or the lock.
        /// </summary>
        public string Name
        {
            get => name;
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal))
                {
                    return;
                }
                name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Comes from the project info and equals DefaultRootNamespace.
        /// </summary>
        public string DefaultNamespace => Project.DefaultNamespace;

        public long Revision
        {
            get => revision;
            private set
            {
                if (revision == value)
                {
                    return;
                }
                revision = value;
                RaisePropertyChanged(nameof(Revision));
            }
        }

        /// <summary>
        /// Returns null when the id is not part of the project. The Files subscriptions and both
        /// AddOrUpdate overloads rely on that null check.
        /// </summary>
        public Document GetDocument(DocumentId documentId)
        {
            return Project.GetDocument(documentId);
        }
        
        /// <summary>
        /// The document must already be in the workspace, because its Id and Name are read without
        /// a null check. Its name is reused as the path, and the new content replaces the old
        /// through Files.
        /// </summary>
        public CodeFile AddOrUpdate(DocumentId documentId, string content)
        {
            var document = GetDocument(documentId);
            var result = new CodeFile
            {
                DocumentId = document.Id, Content = content, FullPath = document.Name,
            };
            Files.AddOrUpdate(result);
            return result;
        }

        /// <summary>
        /// Finds an existing document by path using PathUtils.IsSamePath and removes it right away.
        /// Its id is then reused, so the Files entry is updated instead of duplicated. The Files
        /// subscription then finds nothing left to remove and adds the document again.
        /// </summary>
        public CodeFile AddOrUpdate(string path, string content)
        {
            Document previousVersion;
            using (workspaceLock.Enter())
            {
                previousVersion = Project.Documents.FirstOrDefault(x => PathUtils.IsSamePath(x.Name, path));
                if (previousVersion != null)
                {
                    var solutionWithoutPrevious = workspace.CurrentSolution.RemoveDocument(previousVersion.Id);
                    workspace.ApplyChanges(solutionWithoutPrevious);
                }
            }

            // Paths that contain ".g.", such as "_Imports.g.cs", are marked read-only.
            var extension = Path.GetExtension(path);
            var result = new CodeFile
            {
                DocumentId = previousVersion == null ? DocumentId.CreateNewId(ProjectId) : previousVersion.Id,
                Content = content,
                FullPath = path,
                IsReadOnly = extension == null || path.Contains(".g.")
            };
            
            Files.AddOrUpdate(result);
            return result;
        }
        
        public Task<CompileToAssemblyResult> Compile() => Compile(CancellationToken.None);

        /// <summary>
        /// Everything below changes only the local modifiedSolution copy. Renames, dropped
        /// documents, inferred references and Razor-generated code never reach the workspace, so
        /// each compile starts again from the current files.
        /// </summary>
        public async Task<CompileToAssemblyResult> Compile(CancellationToken cancellationToken)
        {
            using var benchmark = new BenchmarkTimer(Log, "Compile").WithLogLevel(FluentLogLevel.Info).WithLoggingOnDisposal();
            // Incremented before any work, so even a failed compile consumes a revision number.
            Revision++;
            benchmark.Step($"Compilation has started: {new {Files = Files.Count, References = References.Count, GlobalUsing = GlobalUsing.Count}}");
            
            // Snapshot of the global usings. The second Razor pass receives it as default imports.
            var globalUsing = GlobalUsing.Items.ToList();
            
            var modifiedSolution = workspace.CurrentSolution;
            if (!string.IsNullOrEmpty(Name))
            {
                // For example, Name "Repl_x" at Revision 3 gives "Repl_x#3" for both the project
                // name and the assembly name, so every revision yields a distinct assembly
                // identity.
                var versionedName = $"{Name}#{Revision}";
                modifiedSolution = modifiedSolution.WithProjectName(ProjectId, versionedName).WithProjectAssemblyName(ProjectId, versionedName);
            }
            
            // Razor documents are captured before removal so they can be translated later. Every
            // document that is not C#, Razor included, is then dropped because the C# compiler
            // cannot parse it.
            var razorDocuments = modifiedSolution.Projects.SelectMany(x => x.Documents).Where(x => x.GetFileType() == CodeFileType.Razor).ToList();
            var nonCodeDocuments = modifiedSolution.Projects.SelectMany(x => x.Documents).Where(x => x.GetFileType() != CodeFileType.CSharp).ToList();
            
            modifiedSolution = modifiedSolution.RemoveDocuments(nonCodeDocuments.Select(x => x.Id).ToImmutableArray());

            if (ReferenceFromCode)
            {
                var allFilesFromCode = modifiedSolution.Projects.SelectMany(x => x.Documents).Where(x => x.GetFileType() == CodeFileType.CSharp);
                var namespacesFromCode = new HashSet<string>();
                foreach (var file in allFilesFromCode)
                {
                    // Blocks on the async call with Result instead of awaiting it.
                    var syntaxVersion = file.GetSyntaxVersionAsync(cancellationToken).Result;
                    var namespacesInfo = namespacesByDocumentId.Lookup(file.Id);
                    NamespacesFromSourceCodeInfo namespaceInfo;
                    // The namespace scan is cached per document by syntax version. It is
                    // recomputed when there is no entry yet or when the current version differs
                    // from the cached one; otherwise the cached list is reused.
                    if (!namespacesInfo.HasValue || VersionStampComparer.Instance.Compare(syntaxVersion, namespacesInfo.Value.VersionStamp) != 0)
                    {
                        namespaceInfo = new NamespacesFromSourceCodeInfo
                        {
                            DocumentId = file.Id,
                            VersionStamp = syntaxVersion,
                            Namespaces = ICsharpReferencesResolver.Instance.ResolveNamespacesFromCode(file.GetTextAsync(cancellationToken).Result.ToString())
                        };
                        namespacesByDocumentId.AddOrUpdate(namespaceInfo);
                    }
                    else
                    {
                        namespaceInfo = namespacesInfo.Value;
                    }
                    // Namespaces from all files are merged into one set, so a namespace used in
                    // several files is resolved once.
                    namespaceInfo.Namespaces.ForEach(x => namespacesFromCode.Add(x));
                }
                var referencesFromCode = ICsharpReferencesResolver.Instance.ResolveMetadataByNamespace(namespacesFromCode);
                var currentReferences = modifiedSolution.GetProjectOrThrow(ProjectId).MetadataReferences;
                // Except keeps only inferred references that the project does not already hold, so
                // existing references are not added again.
                var newOnes = referencesFromCode.Except(currentReferences).ToArray();
                if (newOnes.Any())
                {
                    modifiedSolution = modifiedSolution.AddMetadataReferences(ProjectId, newOnes);
                }
                benchmark.Step($"Loaded {referencesFromCode.Count} from the code({newOnes.Count()} new) in addition to {currentReferences.Count} existing references");
            }

            // Razor is processed in two passes. First, declaration-only C# is generated without
            // references or imports and compiled in a separate solution copy into a compilation
            // reference. Then full code is generated against all project references, including
            // that one, and added as documents. This lets components use each other's declared
            // types during the full pass.
            if (razorDocuments.Any())
            {
                benchmark.Step($"Preprocessing {razorDocuments.Count()} Razor documents");
                // The same virtual file system is passed to both Razor passes.
                var fileSystem = new VirtualRazorProjectFileSystem();
                var codeDocuments = await PrepareRazorDocuments(razorDocuments, Array.Empty<MetadataReference>(), Array.Empty<string>(), configuration, fileSystem, true);
                var declarationsSolution = modifiedSolution;
                foreach (var codeDocument in codeDocuments)
                {
                    var cSharpDocument = codeDocument.GetCSharpDocument();
                    // Generated documents get fresh ids on each compile, because they exist only
                    // in the solution copy.
                    var documentId = DocumentId.CreateNewId(ProjectId);
                    declarationsSolution = declarationsSolution.AddDocument(documentId, codeDocument.Source.FilePath, cSharpDocument.GeneratedCode);
                }
                var newProject = declarationsSolution.GetProject(ProjectId);
                var razorPrecompiledCompilationReference = await CompileRazorReferences(newProject);
                
                modifiedSolution = modifiedSolution.AddMetadataReference(ProjectId, razorPrecompiledCompilationReference);
                var finalCodeDocuments = await PrepareRazorDocuments(razorDocuments, modifiedSolution.GetProjectOrThrow(ProjectId).MetadataReferences, globalUsing.ToArray(), configuration, fileSystem, false);
                foreach (var codeDocument in finalCodeDocuments)
                {
                    var cSharpDocument = codeDocument.GetCSharpDocument();
                    var documentId = DocumentId.CreateNewId(ProjectId);
                    modifiedSolution = modifiedSolution.AddDocument(documentId, codeDocument.Source.FilePath, cSharpDocument.GeneratedCode);
                }
                benchmark.Step($"Processed {razorDocuments.Count} Razor documents");
            }
            
            var project = modifiedSolution.GetProjectOrThrow(ProjectId);
            // A null compilation is turned into an InvalidStateException.
            var compilation = (CSharpCompilation)(await project.GetCompilationAsync(cancellationToken) ?? throw new InvalidStateException($"Failed to compile the code"));
            var diagnostics = compilation.GetDiagnostics();
            benchmark.Step($"Compilation completed, diagnostics: {new {Total = diagnostics.Count(), Warnings = diagnostics.Count(x => x.Severity == DiagnosticSeverity.Warning), Error = diagnostics.Count(x => x.Severity == DiagnosticSeverity.Error)}}");
            var diagnosticsList = new List<CompilationDiagnostic>();
            // Only Error-severity diagnostics are returned. Warnings are counted in the log above
            // but are not kept.
            diagnostics.Where(x => x.Severity >= DiagnosticSeverity.Error).Select(CompilationDiagnostic.FromCSharpDiagnostic).ForEach(diagnosticsList.Add);
            // When errors are present, the result carries the compilation and diagnostics but no
            // AssemblyBytes.
            if (diagnosticsList.Any(d => d.Severity == DiagnosticSeverity.Error))
            {
                benchmark.Step("Compilation was unsuccessful, got errors");
                return new CompileToAssemblyResult
                {
                    Compilation = compilation,
                    Diagnostics = diagnosticsList.ToArray()
                };
            }
            benchmark.Step("Compilation was successful, preparing the assembly stream");
            using var stream = new MemoryStream();
            // The Emit result is not checked. The bytes are taken straight from the stream.
            compilation.Emit(stream);
            byte[] assemblyBytes = stream.ToArray();
            benchmark.Step($"Prepared assembly, size: {ByteSizeLib.ByteSize.FromBytes(assemblyBytes.Length)}");
            // Weavers run in list order, and each receives the previous weaver's output bytes.
            foreach (var assemblyWeaver in Weavers.Items)
            {
                assemblyBytes = await assemblyWeaver.Apply(assemblyBytes);
                benchmark.Step($"Weaving completed for {assemblyWeaver}, size: {ByteSizeLib.ByteSize.FromBytes(assemblyBytes.Length)}");
            }

            var result = new CompileToAssemblyResult
            {
                Diagnostics = diagnosticsList.ToArray(),
                AssemblyBytes = assemblyBytes,
                Compilation = compilation
            };
            return result;
        }

        /// <summary>
        /// Compiles the declarations-only project and returns a reference to the compilation object
        /// itself. The bytes emitted into peStream are not used for the returned reference.
        /// </summary>
        private static async Task<CompilationReference> CompileRazorReferences(Project project)
        {
            var compilation = (CSharpCompilation)(await project.GetCompilationAsync() ?? throw new InvalidStateException($"Failed to compile the code"));
            using var peStream = new MemoryStream();
            compilation.Emit(peStream);
            return compilation.ToMetadataReference();
        }
        
        /// <summary>
        /// For each source text, resolves the assemblies the code names and expands each one into
        /// metadata references, then flattens everything into one lazy sequence.
        /// </summary>
        private static IEnumerable<MetadataReference> ReadReferencesFromDocuments(IEnumerable<string> documents)
        {
            return documents
                .Select(fileContent => new
                {
                    fileContent,
                    fileAssemblies = ICsharpReferencesResolver.Instance.ResolveAssembliesFromCode(fileContent)
                })
                .Select(b => new
                {
                    b,
                    fileReferences = b.fileAssemblies
                        .SelectMany(x => IMetadataReferencesCache.Instance.Resolve(new[] { x }))
                })
                .Select(b => b.fileReferences)
                .SelectMany(x => x);
        }

        /// <summary>
        /// Reads every document's text, blocking on Result, and passes it to the text-based
        /// overload.
        /// </summary>
        private static IEnumerable<MetadataReference> ReadReferencesFromDocuments(IEnumerable<Document> documents)
        {
            return ReadReferencesFromDocuments(documents.Select(file => file.GetTextAsync().Result.ToString()));
        }
        
        /// <summary>
        /// Turns each Razor document into a virtual project item and then runs the engine on every
        /// item. In declaration-only mode both references and imports must be empty, or an
        /// ArgumentException is thrown. The result is materialized with ToImmutableArray so every
        /// item is processed before returning.
        /// </summary>
        private static async Task<IEnumerable<RazorCodeDocument>> PrepareRazorDocuments(
            IEnumerable<Document> razorDocuments,
            IReadOnlyList<MetadataReference> references,
            string[] imports,
            RazorConfiguration configuration,
            RazorProjectFileSystem fileSystem,
            bool declarationsOnly)
        {
            var projectItems = razorDocuments
                .Select(x =>
                {
                    // Blocks on the document text instead of awaiting it.
                    var content = x.GetTextAsync().Result;
                    var projectItem = CreateRazorProjectItem(x.Name, content.ToString());
                    return projectItem;
                })
                .ToArray();
            
            if (declarationsOnly)
            {
                if (references.Any())
                {
                    throw new ArgumentException("For declarations-only compilation, References must be empty");
                }
                if (imports.Any())
                {
                    throw new ArgumentException("For declarations-only compilation, Imports must be empty");
                }
            }
            
            var projectEngine = CreateRazorProjectEngine(references, imports, configuration, fileSystem);
            return declarationsOnly
                ? projectItems.Select(x => projectEngine.ProcessDeclarationOnly(x)).ToImmutableArray()
                : projectItems.Select(x => projectEngine.Process(x)).ToImmutableArray();
        }

        private static RazorProjectEngine CreateRazorProjectEngine(
            IReadOnlyList<MetadataReference> references,
            IReadOnlyList<string> imports,
            RazorConfiguration configuration,
            RazorProjectFileSystem fileSystem)
        {
            return RazorProjectEngine.Create(configuration, fileSystem, builder =>
            {
                builder.SetRootNamespace(DefaultRootNamespace);
                if (imports.Any())
                {
                    builder.AddDefaultImports(string.Join(Environment.NewLine, imports.Select(x => "@using " + x)));
                }
                CompilerFeatures.Register(builder);

                builder.Features.Add(new CompilationTagHelperFeature());
                builder.Features.Add(new DefaultMetadataReferenceFeature { References = references });
            });
        }

        private static RazorProjectItem CreateRazorProjectItem(string fileName, string fileContent)
        {
            // For "Counter.razor", the physical path is "/LorraLia.Repl.Temp/Counter.razor" and
            // the project-relative path is "/Counter.razor".
            string path = WorkingDirectory + fileName;

            var filePath = fileName;
            if (!filePath.StartsWith('/'))
            {
                filePath = "/" + filePath;
            }
            // Carriage returns are removed, so line endings are LF only, and leading whitespace is
            // trimmed before encoding as UTF-8. Every item is created as FileKinds.Component,
            // whatever its extension.
            fileContent = fileContent.Replace("\r", string.Empty);
            return new VirtualProjectItem(
                WorkingDirectory,
                filePath,
                path,
                fileName,
                FileKinds.Component,
                Encoding.UTF8.GetBytes(fileContent.TrimStart()));
        }
        
        /// <summary>
        /// Adds Name and Revision to the base text. This is what the log suffix shows.
        /// </summary>
        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.AppendParameter("Name", Name);
            builder.AppendParameter("Revision", Revision);
        }
        
        /// <summary>
        /// Per-document record keyed by DocumentId and stamped with a VersionStamp, holding a list
        /// of metadata references.
        /// </summary>
        private readonly record struct ReferencesFromSourceCodeInfo
        {
            public DocumentId DocumentId { get; init; }
            
            public VersionStamp VersionStamp { get; init; }
            
            public IReadOnlyList<MetadataReference> MetadataReference { get; init; }
        }
        
        /// <summary>
        /// Cache entry for namespacesByDocumentId. Compile compares VersionStamp with the
        /// document's current syntax version to decide whether Namespaces is stale.
        /// </summary>
        private readonly record struct NamespacesFromSourceCodeInfo
        {
            public DocumentId DocumentId { get; init; }
            
            public VersionStamp VersionStamp { get; init; }
            
            public IReadOnlyList<string> Namespaces { get; init; }
        }
    }
}
