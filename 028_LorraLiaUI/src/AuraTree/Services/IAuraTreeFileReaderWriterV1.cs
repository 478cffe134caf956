/*
 * Contract for reading and writing property data at OSPath locations with an encrypt flag, and for
 * checking readability, encryption and supported extensions; the two constants name folder and
 * sync property files.
 */
using System.Collections.Generic;
using TordaLor.IO;
using System.Threading.Tasks;

namespace LorraLia.UI.AuraTree.Services;

public interface IAuraTreeFileReaderWriterV1
{
    /// <summary>
    /// Interface constants are reached as IAuraTreeFileReaderWriterV1.FolderPropertiesFileName,
    /// never through an instance.
    /// </summary>
    public const string FolderPropertiesFileName = ".folder.json";

    public const string SyncPropertiesFileName = ".sync.json";

    ISet<string> SupportedExtensions { get; }

    string EncryptedFileExtension { get; }

    Task WriteJsonToFile(string json, OSPath targetFile, bool encrypt);

    Task WriteToFile<T>(T properties, OSPath targetFile, bool encrypt);

    Task<T> ReadFromFile<T>(OSPath sourceFile);

    Task<string> ReadFileText(OSPath sourceFile);

    bool CanReadFromFile(OSPath sourceFile);

    bool IsEncrypted(OSPath sourceFile);

    OSPath NormalizeFilePath(OSPath filePath, bool encrypt);
}
