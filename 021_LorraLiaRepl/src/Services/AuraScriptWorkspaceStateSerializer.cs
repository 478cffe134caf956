/*
 * Turns a compiled script snapshot into an archive and back. The file methods only create or open
 * the file and hand the stream to the stream methods, which do all archive work through
 * AuraScriptBinariesFile. The manifest holds the compile time and the GUIDs of the script and
 * container projects. It is written and read together with the projects and the package
 * references, in the same order. Both stream methods pass leaveOpen, so the caller keeps ownership
 * of the stream.
 */
using System.Collections.Immutable;
using System.IO;
using System.IO.Compression;
using LorraLia.Repl.Internal;
using Microsoft.CodeAnalysis;

namespace LorraLia.Repl.Services
{
    internal sealed class AuraScriptWorkspaceStateSerializer : IAuraScriptWorkspaceStateSerializer
    {
        public void SerializeToFile(CompiledScriptData scriptData, FileInfo targetFile)
        {
            // Directory is null for a path with no parent folder, and then nothing is created.
            var targetDirectory = targetFile.Directory;
            if (targetDirectory is not null && !targetDirectory.Exists)
            {
                targetFile.Directory.Create();
            }
            
            // File.Create overwrites any existing file. The archive wrapper inside
            // SerializeToStream is disposed when that method returns, before this using closes the
            // file.
            using var archiveFileStream = File.Create(targetFile.FullName);
            SerializeToStream(scriptData, archiveFileStream);
        }

        public void SerializeToStream(CompiledScriptData scriptData, Stream outputStream)
        {
            using var archiveFile = new AuraScriptBinariesFile(outputStream, ZipArchiveMode.Create, leaveOpen: true);
            var manifest = new AuraScriptBinariesManifestData
            {
                CompiledAt = scriptData.CompiledAt,
                ScriptProjectId = scriptData.ScriptProjectId.Id,
                ContainerProjectId = scriptData.ContainerProjectId.Id
            };
            
            archiveFile.WriteManifest(manifest);
            archiveFile.WriteProjects(scriptData.Projects);
            archiveFile.WritePackageReferences(scriptData.PackageReferences);
        }

        public CompiledScriptData DeserializeFromFile(FileInfo sourceFile)
        {
            using var sourceFileStream = File.OpenRead(sourceFile.FullName);
            return DeserializeFromStream(sourceFileStream);
        }

        public CompiledScriptData DeserializeFromStream(Stream inputStream)
        {
            using var archiveFile = new AuraScriptBinariesFile(inputStream, ZipArchiveMode.Read, leaveOpen: true);
            var manifest = archiveFile.ReadManifestData();
            var projects = archiveFile.ReadProjects();
            var packageReferences = archiveFile.ReadPackageReferences();
            
            // ProjectId equality is by GUID, so ids rebuilt from the stored GUIDs, with no debug
            // name, equal the ones that were serialized.
            var manifestData = new CompiledScriptData
            {
                CompiledAt = manifest.CompiledAt,
                Projects = projects,
                ScriptProjectId = ProjectId.CreateFromSerialized(manifest.ScriptProjectId, null),
                ContainerProjectId = ProjectId.CreateFromSerialized(manifest.ContainerProjectId, null),
                PackageReferences = packageReferences
            };
            return manifestData;
        }
    }
}
