using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using TordaLor.IO;
using TordaLor.Modularity;

namespace LorraLia.UI.AuraTree.Services;

/// <summary>
/// Reads and writes the files of the aura tree as JSON through the config serializer, which keeps the type of
/// each item. No encryption key ships with the program: encrypted files can be recognised but not read or written.
/// </summary>
public sealed class AuraTreeFileReaderWriterV1 : IAuraTreeFileReaderWriterV1
{
    private readonly IConfigSerializer configSerializer;

    public AuraTreeFileReaderWriterV1(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
    }

    public ISet<string> SupportedExtensions { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".json" };

    public string EncryptedFileExtension => ".ejson";

    public async Task WriteJsonToFile(string json, OSPath targetFile, bool encrypt)
    {
        EnsureNotEncrypted(encrypt, targetFile);
        Directory.CreateDirectory(Path.GetDirectoryName(targetFile.FullName)!);
        await File.WriteAllTextAsync(targetFile.FullName, json).ConfigureAwait(false);
    }

    public Task WriteToFile<T>(T properties, OSPath targetFile, bool encrypt)
    {
        return WriteJsonToFile(configSerializer.Serialize(properties), targetFile, encrypt);
    }

    public async Task<T> ReadFromFile<T>(OSPath sourceFile)
    {
        return configSerializer.Deserialize<T>(await ReadFileText(sourceFile).ConfigureAwait(false));
    }

    public Task<string> ReadFileText(OSPath sourceFile)
    {
        EnsureNotEncrypted(IsEncrypted(sourceFile), sourceFile);
        return File.ReadAllTextAsync(sourceFile.FullName);
    }

    public bool CanReadFromFile(OSPath sourceFile)
    {
        return SupportedExtensions.Contains(sourceFile.Extension) && File.Exists(sourceFile.FullName);
    }

    public bool IsEncrypted(OSPath sourceFile)
    {
        return string.Equals(sourceFile.Extension, EncryptedFileExtension, StringComparison.OrdinalIgnoreCase);
    }

    public OSPath NormalizeFilePath(OSPath filePath, bool encrypt)
    {
        return new OSPath(Path.ChangeExtension(filePath.FullName, encrypt ? EncryptedFileExtension : ".json"));
    }

    private static void EnsureNotEncrypted(bool encrypt, OSPath file)
    {
        if (encrypt)
        {
            throw new NotSupportedException($"Encrypted aura files are not supported: {file}");
        }
    }
}
