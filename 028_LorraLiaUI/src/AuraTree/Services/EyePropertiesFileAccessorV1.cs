using System.IO;
using System.Threading.Tasks;
using LorraLia.UI.AuraTree.ViewModels;
using LorraLia.UI.Core.Models;
using TordaLor.IO;

namespace LorraLia.UI.AuraTree.Services;

/// <summary>
/// Places the items of the aura tree under the auras folder the way the tree holds them: a folder is a directory
/// (its Path, then its Name) holding its properties in .folder.json; an aura or behavior tree is a file named by its
/// id in the directory of its Path.
/// </summary>
public sealed class EyePropertiesFileAccessorV1 : IEyePropertiesFileAccessorV1<EyeItemProperties>
{
    private readonly IAuraTreeFileReaderWriterV1 readerWriter;

    public EyePropertiesFileAccessorV1(IAuraTreeFileReaderWriterV1 readerWriter)
    {
        this.readerWriter = readerWriter;
    }

    public OSPath GetFilePath(DirectoryInfo aurasFolder, EyeItemProperties properties, bool encrypt)
    {
        var directory = Path.Combine(aurasFolder.FullName, properties.Path ?? string.Empty);
        var file = properties is AuraFolderProperties
            ? Path.Combine(directory, properties.Name, IAuraTreeFileReaderWriterV1.FolderPropertiesFileName)
            : Path.Combine(directory, properties.Id);
        return readerWriter.NormalizeFilePath(new OSPath(file), encrypt);
    }

    public async Task<OSPath> Save(DirectoryInfo aurasFolder, bool encrypt, EyeItemProperties properties)
    {
        var file = GetFilePath(aurasFolder, properties, encrypt);
        await readerWriter.WriteToFile<EyeItemProperties>(properties, file, encrypt).ConfigureAwait(false);
        return file;
    }

    public Task SaveJson(FileInfo targetFile, bool encrypt, string json)
    {
        return readerWriter.WriteJsonToFile(json, new OSPath(targetFile.FullName), encrypt);
    }

    public Task Delete(DirectoryInfo aurasFolder, EyeItemProperties properties)
    {
        var file = GetFilePath(aurasFolder, properties, false);
        if (properties is AuraFolderProperties)
        {
            var directory = Path.GetDirectoryName(file.FullName)!;
            if (Directory.Exists(directory))
            {
                Directory.Delete(directory, true);
            }
        }
        else if (File.Exists(file.FullName))
        {
            File.Delete(file.FullName);
        }

        return Task.CompletedTask;
    }
}
