/*
 * Builds Roslyn metadata references from raw assembly bytes, from assembly files on disk or from
 * loaded Assembly objects, and attaches an XML documentation provider when a matching .xml file
 * can be found. A loaded assembly whose location is non-empty and exists is routed through the
 * file-path resolver; otherwise its raw in-memory metadata is used. Documentation is first looked
 * for beside the assembly file. Assemblies with no location fall back to a lazily built,
 * process-wide index of .xml files found under the application base directory's subfolders, keyed
 * by file name without extension. The name-based resolver returns null instead of throwing when
 * loading or resolving fails.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.Loader;
using ByteSizeLib;
using LorraLia.Repl.Scaffolding;
using Microsoft.CodeAnalysis;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Services;

internal sealed class MetadataReferencesFactory
{
    /// <summary>
    /// Lazily created singleton; every member shown is static, so the instance itself holds no
    /// state.
    /// </summary>
    internal static MetadataReferencesFactory Instance => InstanceSupplier.Value;
    
    public static PortableExecutableReference CreateMetadataReference(byte[] assemblyBytes)
    {
        // No documentation provider is attached to references built from bytes.
        using var rep = new MemoryStream(assemblyBytes);
        // PrefetchEntireImage reads the whole image into memory up front, so the metadata stays
        // usable after the MemoryStream is disposed when the method returns.
        var metadata = ModuleMetadata.CreateFromStream(rep, PEStreamOptions.PrefetchEntireImage);
        var assemblyMetadata = AssemblyMetadata.Create(metadata);
        var metadataReference = assemblyMetadata.GetReference();
        return metadataReference;
    }

    public static PortableExecutableReference CreateMetadataReference(FileInfo assemblyFile)
    {
        return ResolveMetadataByFilePath(assemblyFile);
    }

    public static MetadataReference CreateMetadataReference(Assembly assembly)
    {
        return ResolveMetadataByAssembly(assembly);
    }

    /// <summary>
    /// Loads the assembly into the given context through ReplHelper. It returns null both when
    /// loading fails and when resolution throws, for example the ArgumentException raised when an
    /// assembly has neither a usable location nor raw metadata.
    /// </summary>
    public static MetadataReference? ResolveMetadataOrDefaultByAssembly(AssemblyLoadContext assemblyLoadContext, AssemblyName assemblyName)
    {
        var log = Log.WithSuffix($"AssemblyName {assemblyName}");
        
        log.Debug("Resolving metadata reference by assembly name");
        if (!ReplHelper.TryToLoadAssembly(assemblyLoadContext, assemblyName, out var assembly))
        {
            log.Warn("Failed to resolve metadata reference by assembly name - could not load assembly");
            return null;
        }
    
        try
        {
            var result = ResolveMetadataByAssembly(assembly);
            Log.Debug($"Resolved metadata reference by assembly name: {result}");
            return result;
        }
        catch (Exception)
        {
            log.Warn($"Failed to resolve metadata reference from loaded assembly(name: {assemblyName}): {assembly}");
            return null;
        }
    }
    
    /// <summary>
    /// Scans only the top-level subdirectories of the root, in parallel, and searches each one
    /// recursively for *.xml; files sitting directly in the root are not visited. Keys are file
    /// names without extension, so "a/Foo.xml" and "b/x/Foo.xml" both map to "Foo", and whichever
    /// parallel worker writes last wins. A failure in one directory is logged and skipped without
    /// stopping the others.
    /// </summary>
    private static IReadOnlyDictionary<string, FileInfo> BuildDocumentationXmlFile(DirectoryInfo rootDirectory) 
    {
        var documentationFiles = new ConcurrentDictionary<string, FileInfo>();
        
        Log.Info($"Metadata references root folder path: {rootDirectory}");
        var subdirs = Directory.GetDirectories(rootDirectory.FullName, "*", SearchOption.TopDirectoryOnly);
        Log.Debug($"Found {subdirs.Length} subfolders");

        var stopwatch = ValueStopwatch.StartNew();
        Parallel.ForEach(subdirs, directoryPath =>
        {
            try
            {
                Log.Debug($"Loading XMLs in directory {directoryPath}");
                var xmls = Directory.GetFiles(directoryPath, "*.xml", SearchOption.AllDirectories);
                Log.Debug($"Found {xmls.Length} XMLs in directory {directoryPath}");
                var loaded = 0;
                foreach (var xml in xmls)
                {
                    try
                    {
                        // Skips files that are no longer present when they are processed, after
                        // the directory listing was taken.
                        if (!File.Exists(xml))
                        {
                            continue;
                        }

                        var assemblyName = Path.GetFileNameWithoutExtension(xml);
                        if (string.IsNullOrEmpty(assemblyName))
                        {
                            continue;
                        }

                        documentationFiles[assemblyName] = new FileInfo(xml);
                        Interlocked.Increment(ref loaded);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn($"Failed to load XML @ {xml}", ex);
                    }
                }
                
                Log.Debug($"Loaded {loaded}/{xmls.Length} XMLs in directory {directoryPath}");
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Warn($"Access denied to directory: {directoryPath}", ex);
            }
            catch (IOException ex)
            {
                Log.Warn($"I/O error occurred while accessing directory: {directoryPath}", ex);
            }
            catch (Exception ex)
            {
                Log.Warn($"Exception while accessing directory: {directoryPath}", ex);
            }
        });
        var subdirsScanTime = stopwatch.Elapsed;
        Log.Debug($"Scanned {subdirs.Length} subfolders and loaded {documentationFiles.Count} XMLs in {subdirsScanTime.TotalMilliseconds}ms");

        return documentationFiles;
    }

    /// <summary>
    /// Turns any failure to read the XML into null, so missing or broken documentation never
    /// prevents a reference from being built.
    /// </summary>
    private static DocumentationProvider? CreateDocumentationProvider(IFluentLog log, FileInfo file)
    {
        try
        {
            log.Debug("Loading assembly documentation from file @ " + file.FullName);
            return XmlDocumentationProvider.CreateFromFile(file.FullName);
        }
        catch (Exception ex)
        {
            log.Warn("Failed to load XML documentation from file " + file.FullName, ex);
            return null;
        }
    }

    private static DocumentationProvider? FindDocumentationProvider(IFluentLog log, AssemblyName assemblyName)
    {
        // Uses the simple assembly name, e.g. "System.Linq", as the lookup key; the first call
        // here triggers the directory scan behind the lazy index.
        var fileNameWithoutExtension = assemblyName.Name;
        if (string.IsNullOrEmpty(fileNameWithoutExtension))
        {
            return null;
        }
        
        if (!DocumentationXmlFilesByFileNameSupplier.Value.TryGetValue(fileNameWithoutExtension, out var file))
        {
            return null;
        }

        return CreateDocumentationProvider(log, file);
    }

    private static DocumentationProvider? FindDocumentationProvider(IFluentLog log, FileInfo assemblyFile)
    {
        // Looks for the documentation beside the assembly file, e.g. "lib/Foo.dll" becomes
        // "lib/Foo.xml".
        var xmlFile = Path.ChangeExtension(assemblyFile.FullName, "xml");
        if (!File.Exists(xmlFile))
        {
            return null;
        }

        return CreateDocumentationProvider(log, new FileInfo(xmlFile));
    }

    private static DocumentationProvider? FindDocumentationProvider(IFluentLog log, Assembly assembly)
    {
        // Assemblies loaded from bytes have an empty Location, so they can only be matched by name
        // against the scanned index.
        if (string.IsNullOrEmpty(assembly.Location))
        {
            var assemblyName = assembly.GetName();
            return FindDocumentationProvider(log, assemblyName);
        }

        return FindDocumentationProvider(log, new FileInfo(assembly.Location));
    }
    
    private static PortableExecutableReference ResolveMetadataByFilePath(FileInfo assemblyFile)
    {
        var log = Log.WithSuffix($"AssemblyPath {assemblyFile}");
        var documentationProvider = FindDocumentationProvider(log, assemblyFile);
        // FileShare.ReadWrite lets the file be opened even while another handle has it open for
        // writing.
        using var reference = new FileStream(assemblyFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        // PrefetchMetadata copies the metadata section into memory, so the reference remains valid
        // after the FileStream is disposed at the end of the method.
        var metadata = ModuleMetadata.CreateFromStream(reference, PEStreamOptions.PrefetchMetadata);
        var assemblyMetadata = AssemblyMetadata.Create(metadata);
        // Stores the full path and uses the short file name as the display text.
        var metadataReference = assemblyMetadata.GetReference(documentationProvider, filePath: assemblyFile.FullName, display: assemblyFile.Name);
        log.Debug($"Resolved assembly reference from file: {new { metadataReference.Display, metadataReference.FilePath }}");
        return metadataReference;
    }

    /// <summary>
    /// Checks the file on disk first and only then the in-memory metadata; when neither succeeds it
    /// throws. The unsafe context is required because TryGetRawMetadata hands back a byte pointer.
    /// </summary>
    private static unsafe MetadataReference ResolveMetadataByAssembly(Assembly assembly)
    {
        var log = Log.WithSuffix($"Assembly {assembly}");
    
        log.Debug($"Resolving metadata reference for assembly, location: {assembly.Location}");
        var documentationProvider = FindDocumentationProvider(log, assembly);

        // Handle files on disk
        if (!string.IsNullOrEmpty(assembly.Location) && File.Exists(assembly.Location))
        {
            return ResolveMetadataByFilePath(new FileInfo(assembly.Location));
        }

        // Handle in-memory assemblies
        if (assembly.TryGetRawMetadata(out var blob, out var length))
        {
            // Builds module metadata over the pointer and length reported for the loaded assembly,
            // then wraps it as single-module assembly metadata.
            var assemblyMetadata = AssemblyMetadata.Create(ModuleMetadata.CreateFromMetadata((IntPtr) blob, length));
            // An in-memory reference has no file path, so the assembly's full name is used as its
            // display text.
            var metadataReference = assemblyMetadata.GetReference(documentationProvider, display: assembly.FullName);
            log.Debug($"Resolved assembly reference from metadata blob({ByteSize.FromBytes(length)}): {new { metadataReference.Display, metadataReference.FilePath }}");
            return metadataReference;
        }

        throw new ArgumentException($"Failed to create reference for assembly: {assembly}");
    }

    private static readonly IFluentLog Log = typeof(MetadataReferencesFactory).PrepareLogger(); 
    /// <summary>
    /// PublicationOnly lets concurrent first callers each run the scan while keeping only one
    /// result, and a scan that throws is not cached, so the next access retries it.
    /// </summary>
    private static readonly Lazy<IReadOnlyDictionary<string, FileInfo>> DocumentationXmlFilesByFileNameSupplier =
        new(() => BuildDocumentationXmlFile(new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory)), LazyThreadSafetyMode.PublicationOnly);

    private static readonly Lazy<MetadataReferencesFactory> InstanceSupplier = new(() => new MetadataReferencesFactory());
}
