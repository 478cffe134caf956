/*
 * Declares the per-file row that DirectoryMirror builds, logs as a table and filters by Action to
 * pick which source files get copied.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using ByteSizeLib;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

internal static partial class DirectoryMirror
{
    private record MirrorEntry(
        FileInfo Source,
        FileInfo Destination,
        string RelativePath,
        string Size,
        string CreatedAt,
        string ModifiedAt,
        string SrcHash,
        string DstHash,
        string Action);
}
