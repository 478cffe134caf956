/*
 * Result of the copy-to-project calls: optional project file plus pack directory.
 */
using System.IO;
using System.IO.Compression;

namespace LorraLia.UI.AI.Services;

public sealed record LorraLiaAiGuidanceProjectCopyResult(FileInfo? ProjectFile, DirectoryInfo PackDirectory);
