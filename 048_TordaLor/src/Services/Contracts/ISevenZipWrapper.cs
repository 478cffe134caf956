using System.Collections.Generic;
using System.IO;

namespace TordaLor.Services;

/// <summary>
/// Packs and unpacks 7-zip archives.
/// </summary>
public interface ISevenZipWrapper
{
    void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files);

    void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory);

    void ExtractArchive(SevenZipExtractArguments arguments);
}
