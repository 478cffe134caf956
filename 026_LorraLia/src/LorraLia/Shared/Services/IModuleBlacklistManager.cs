/*
 * Checks blacklisting by assembly name or by file.
 */
using System.IO;

namespace LorraLia.Shared.Services;

public interface IModuleBlacklistManager
{
    bool IsBlacklisted(string assemblyName);
    bool IsBlacklisted(FileInfo fileInfo);
}
