/*
 * Saves, locates and deletes property files in an auras folder; contravariant T lets a base-type
 * accessor serve derived types.
 */
using System.IO;
using System.Threading.Tasks;
using TordaLor.IO;

namespace LorraLia.UI.AuraTree.Services;

public interface IEyePropertiesFileAccessorV1<in T>
{
    OSPath GetFilePath(DirectoryInfo aurasFolder, T properties, bool encrypt);

    Task<OSPath> Save(DirectoryInfo aurasFolder, bool encrypt, T properties);

    Task SaveJson(FileInfo targetFile, bool encrypt, string json);

    Task Delete(DirectoryInfo aurasFolder, T properties);
}
