/*
 * Packs compiled script projects into a zip archive and reads them back, together with a JSON
 * manifest and an optional JSON list of package references. Each project is stored under
 * bin/<assemblyName>/ as a .dll entry, an optional .pdb entry and a .config entry holding JSON for
 * its entry point and project id. The public methods forward to static helpers that take the
 * shared ZipArchive. The manifest and per-assembly config use System.Text.Json, while the package
 * list uses Newtonsoft.Json.
 */
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.IO.Compression;
using System.Text.Json;
using Microsoft.CodeAnalysis;
using Newtonsoft.Json;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace LorraLia.Repl.Internal;

internal sealed class AuraScriptBinariesFile : IDisposable
{
    private const string ManifestFile = "manifest.json";
    private const string BinFolder = "bin";
    private const string ResourcesFolder = "resources";
    private const string AssemblyFileExtension = ".dll";
    private const string PdbFile = ".pdb";
    private const string XmlFile = ".xml";
    private const string ConfigFile = ".config";
    private const string NugetPackagesFileName = "packages.config";

    private const string ArchiveExtension = ".eaar";

    /// <summary>
    /// The stream under the archive; it is closed in Dispose only when leaveOpen is false.
    /// </summary>
    private readonly Stream inputStream;
    private readonly bool leaveOpen;
    private readonly ZipArchive archive;

    /// <summary>
    /// The archive itself always leaves the stream open, so that Dispose alone decides whether the
    /// stream is closed.
    /// </summary>
    public AuraScriptBinariesFile(Stream inputStream, ZipArchiveMode archiveMode, bool leaveOpen = false)
    {
        this.inputStream = inputStream;
        this.leaveOpen = leaveOpen;
        archive = new ZipArchive(inputStream, archiveMode, leaveOpen: true);
    }

    public void Dispose()
    {
        // The archive is disposed before the stream is closed because, in Create or Update mode,
        // disposing the ZipArchive writes the remaining zip data to the stream, which must still
        // be open.
        archive.Dispose();

        if (!leaveOpen)
        {
            inputStream.Close();
        }
    }

    public void WritePackageReferences(ImmutableArray<CsharpPackageReference> packageReferences)
    {
        WritePackageReferences(archive, packageReferences);
    }

    public void WriteManifest(AuraScriptBinariesManifestData manifest)
    {
        WriteManifest(archive, manifest);
    }

    public void WriteProjects(ImmutableDictionary<ProjectId, ProjectCompilationData> projects)
    {
        WriteProjects(archive, projects);
    }

    public ImmutableArray<CsharpPackageReference> ReadPackageReferences()
    {
        return ReadPackageReferences(archive);
    }

    public ImmutableDictionary<ProjectId, ProjectCompilationData> ReadProjects()
    {
        return ReadProjects(archive);
    }

    public AuraScriptBinariesManifestData ReadManifestData()
    {
        return ReadManifestData(archive);
    }

    private static void WritePackageReferences(ZipArchive archive, ImmutableArray<CsharpPackageReference> packageReferences)
    {
        // An empty or default array creates no entry at all; ReadPackageReferences then returns an
        // empty array, so the round trip stays consistent.
        if (packageReferences.IsDefaultOrEmpty)
        {
            return;
        }

        var packagesAsJson = SavePackagesAsJson(packageReferences);
        // The entry is named packages.config but holds the indented JSON from SavePackagesAsJson.
        using var stream = archive.CreateEntry(NugetPackagesFileName).Open();
        using var writer = new StreamWriter(stream);

        writer.Write(packagesAsJson);
    }

    private static void WriteManifest(ZipArchive archive, AuraScriptBinariesManifestData manifest)
    {
        var manifestDataAsJson = JsonSerializer.Serialize(manifest, new JsonSerializerOptions { WriteIndented = true });
        using var stream = archive.CreateEntry(ManifestFile).Open();
        using var writer = new StreamWriter(stream);
        writer.Write(manifestDataAsJson);
    }

    private static void WriteProjects(ZipArchive archive, ImmutableDictionary<ProjectId, ProjectCompilationData> projects)
    {
        foreach (var project in projects.Values)
        {
            WriteProject(archive, project);
        }
    }

    /// <summary>
    /// Writes up to three entries for one project. For assembly name "Foo" they are
    /// bin/Foo/Foo.dll, bin/Foo/Foo.pdb and bin/Foo/Foo.config.
    /// </summary>
    private static void WriteProject(ZipArchive archive, ProjectCompilationData project)
    {
        // A missing assembly name throws before any entry for this project is created.
        var assemblyName = project.AssemblyData.AssemblyName ?? throw new InvalidDataException("Assembly name missing for project " + project.ProjectName);
        var assemblyFolderPath = BinFolder + '/' + assemblyName;
        var assemblyFileName = assemblyName + AssemblyFileExtension;
        var assemblyFilePath = assemblyFolderPath + '/' + assemblyFileName;

        using (var stream = archive.CreateEntry(assemblyFilePath).Open())
        {
            stream.Write(project.AssemblyData.AssemblyData);
        }
        // An empty PDB is skipped; ReadProjects turns a missing .pdb entry back into an empty
        // array.
        if (project.AssemblyData.PdbData.Length > 0)
        {
            var pdbName = assemblyName + PdbFile;
            var pdbPath = assemblyFolderPath + '/' + pdbName;

            using (var stream = archive.CreateEntry(pdbPath).Open())
            {
                stream.Write(project.AssemblyData.PdbData);
            }
        }

        // The config keeps the data that the raw assembly bytes cannot give back: the entry point
        // names and the ProjectId's Guid.
        var configName = assemblyName + ConfigFile;
        var configPath = assemblyFolderPath + '/' + configName;
        var configData = new AuraScriptBinariesAssemblyData
        {
            EntryPointTypeName = project.AssemblyData.EntryPointTypeName,
            EntryPointMethodName = project.AssemblyData.EntryPointMethodName,
            ProjectId = project.ProjectId.Id
        };
        var json = JsonSerializer.Serialize(configData);

        using (var stream = archive.CreateEntry(configPath).Open())
        {
            using var writer = new StreamWriter(stream);
            writer.Write(json);
        }
    }

    private static ImmutableArray<CsharpPackageReference> ReadPackageReferences(ZipArchive archive)
    {
        var packagesConfigEntry = archive.GetEntry(NugetPackagesFileName);
        if (packagesConfigEntry == null)
        {
            return ImmutableArray<CsharpPackageReference>.Empty;
        }

        using var stream = packagesConfigEntry.Open();
        using var reader = new StreamReader(stream);

        var content = reader.ReadToEnd();
        // An empty entry is treated the same as a missing one.
        if (string.IsNullOrEmpty(content))
        {
            return ImmutableArray<CsharpPackageReference>.Empty;
        }

        return LoadPackagesFromJson(content);
    }
        
    /// <summary>
    /// Rebuilds projects from every entry under bin/ that ends in .dll. The project name comes from
    /// the folder segment, not the file name, and the three entries are then looked up by that
    /// name.
    /// </summary>
    private static ImmutableDictionary<ProjectId, ProjectCompilationData> ReadProjects(ZipArchive archive)
    {
        var projectList = new List<ProjectCompilationData>();

        var assemblyFiles = archive.Entries.Where(e => e.FullName.StartsWith(BinFolder + '/') 
                                                    && e.FullName.EndsWith(AssemblyFileExtension));
        foreach (var assemblyFile in assemblyFiles)
        {
            // "bin/Foo/Foo.dll" splits into ["bin", "Foo", "Foo.dll"], so projectName is "Foo". A
            // .dll placed directly under bin/ has only two segments and is skipped.
            var pathSegments = assemblyFile.FullName.Split('/');
            if (pathSegments.Length < 3)
            {
                continue;
            }
            var projectName = pathSegments[1];
            var projectFolder = BinFolder + '/' + projectName;
            var assemblyFileName = projectFolder + '/' + projectName + AssemblyFileExtension;
            // The assembly must be named after its folder; a folder holding only differently named
            // .dll files throws here.
            var assemblyEntry = archive.GetEntry(assemblyFileName) 
                                ?? throw new InvalidDataException("Missing " + projectName + AssemblyFileExtension);
            var pdbEntry = archive.GetEntry(projectFolder + '/' + projectName + PdbFile);

            byte[] pdbData;
            // `pdbEntry?.Open()` yields null when there is no PDB, and a using block accepts null,
            // so the else branch supplies an empty array.
            using (var pdbStream = pdbEntry?.Open())
            {
                if (pdbStream != null)
                {
                    pdbData = ReadFully(pdbStream);
                }
                else
                {
                    pdbData = Array.Empty<byte>();
                }
            }

            // Unlike the PDB, the config entry is required, because it holds the project id used
            // as the dictionary key.
            var configEntry = archive.GetEntry(projectFolder + '/' + projectName + ConfigFile)
                              ?? throw new InvalidDataException("Missing " + projectName + ConfigFile);

            using var configStream = configEntry.Open();
            using var configReader = new StreamReader(configStream);

            var configData = JsonSerializer.Deserialize<AuraScriptBinariesAssemblyData>(configReader.ReadToEnd())
                             ?? throw new InvalidDataException("Invalid config for " + projectName);

            using var assemblyStream = assemblyEntry.Open();
            var assemblyData = ReadFully(assemblyStream);

            var resultAssemblyData = new CompiledAssemblyData
            {
                AssemblyName = projectName,
                AssemblyData = assemblyData,
                PdbData = pdbData,
                EntryPointTypeName = configData.EntryPointTypeName,
                EntryPointMethodName = configData.EntryPointMethodName,
            };
            // ProjectId is rebuilt from the stored Guid. ProjectDependentVersion is not stored in
            // the archive, so each read gets a freshly created VersionStamp.
            projectList.Add(new ProjectCompilationData
            {
                ProjectId = ProjectId.CreateFromSerialized(configData.ProjectId),
                ProjectDependentVersion = VersionStamp.Create(),
                ProjectName = projectName,
                AssemblyData = resultAssemblyData,
            });
        }

        // ToImmutableDictionary throws if two entries yield the same ProjectId.
        return projectList.ToImmutableDictionary(x => x.ProjectId);
    }

    /// <summary>
    /// Throws InvalidDataException when manifest.json is absent or deserializes to null, for
    /// example when it contains the JSON literal null.
    /// </summary>
    private static AuraScriptBinariesManifestData ReadManifestData(ZipArchive archive)
    {
        using var manifestStream = (archive.GetEntry(ManifestFile)
                                   ?? throw new InvalidDataException("Manifest not found.")).Open();
        using var reader = new StreamReader(manifestStream);

        var json = reader.ReadToEnd();

        return JsonSerializer.Deserialize<AuraScriptBinariesManifestData>(json) ??
               throw new InvalidDataException("Invalid manifest data.");
    }

    private static ImmutableArray<CsharpPackageReference> LoadPackagesFromJson(string json)
    {
        var packages = string.IsNullOrEmpty(json)
            ? Array.Empty<CsharpPackageReference>()
            : JsonConvert.DeserializeObject<CsharpPackageReference[]>(json);

        // Newtonsoft returns null for the JSON literal "null", and this maps it to an empty array.
        if (packages == null)
        {
            return ImmutableArray<CsharpPackageReference>.Empty;
        }

        return packages.ToImmutableArray();
    }
        
    private static string SavePackagesAsJson(ImmutableArray<CsharpPackageReference> packageReferences)
    {
        return JsonConvert.SerializeObject(packageReferences, Formatting.Indented);
    }

    /// <summary>
    /// Copies from the stream's current position to its end into a new array.
    /// </summary>
    private static byte[] ReadFully(Stream input)
    {
        using var ms = new MemoryStream();
        input.CopyTo(ms);
        return ms.ToArray();
    }
}

/// <summary>
/// Serialized with indentation into manifest.json. The required members must be set on creation,
/// and any that are missing from the JSON make deserialization throw.
/// </summary>
internal sealed record AuraScriptBinariesManifestData
{
    public required DateTimeOffset CompiledAt { get; init; }

    public required Guid ScriptProjectId { get; init; }

    public required Guid ContainerProjectId { get; init; }

    /// <summary>
    /// Defaults to 2 when a creator does not set it.
    /// </summary>
    public int Version { get; init; } = 2;
}
