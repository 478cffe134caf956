/*
 * Reads a Roslyn version stamp's timestamp and global version through VersionStampReader, and
 * tests whether one stamp orders after another.
 */
using System;
using Microsoft.CodeAnalysis;

namespace LorraLia.Repl.Scaffolding;

public static class VersionStampExtensions
{
    public static DateTime GetLastModified(this VersionStamp versionStamp) =>
        DateTime.FromBinary(VersionStampReader.Instance.GetUtcLastModified(versionStamp).ToBinary());

    public static int GetGlobalVersion(this VersionStamp versionStamp) => VersionStampReader.Instance.GetGlobalVersion(versionStamp);

    public static bool IsNewerThan(this VersionStamp versionStamp, VersionStamp other) => versionStamp.CompareTo(other) > 0;
}
