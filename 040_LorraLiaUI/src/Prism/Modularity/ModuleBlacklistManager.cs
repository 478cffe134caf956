using System;
using System.Collections.Generic;
using System.IO;
using LorraLia.Shared.Services;

namespace LorraLia.UI.Prism.Modularity;

/// <summary>
/// Modules left out while loading: the comma-separated names given with --moduleBlacklist (e.g.
/// "OpenCvAurasModule"), matched, ignoring case, against a module's name, its assembly name or its file name.
/// </summary>
public sealed class ModuleBlacklistManager : IModuleBlacklistManager
{
    private readonly HashSet<string> blacklist;

    public ModuleBlacklistManager(string moduleBlacklist)
    {
        blacklist = new HashSet<string>(
            (moduleBlacklist ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries),
            StringComparer.OrdinalIgnoreCase);
    }

    public bool IsBlacklisted(string assemblyName)
    {
        return !string.IsNullOrEmpty(assemblyName) && blacklist.Contains(assemblyName);
    }

    public bool IsBlacklisted(FileInfo fileInfo)
    {
        return IsBlacklisted(Path.GetFileNameWithoutExtension(fileInfo.Name));
    }
}
