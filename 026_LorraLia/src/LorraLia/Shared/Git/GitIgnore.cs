/*
 * Holds a fixed list of exact file names and wildcard patterns for logs, temporary files and local
 * settings, meant as default ignore entries.
 */
using System.Collections.Generic;
using System.Collections.Immutable;

namespace LorraLia.Shared.Git
{
    public sealed class GitIgnore
    {
        /// <summary>
        /// Entries with * are wildcard patterns; the rest match exact file names.
        /// </summary>
        public static readonly IReadOnlyList<string> DefaultFilesToIgnore = new[]
        {
            "last.log",
            "errorui.log",
            "PelveLix.LorraLia.logg*",
            "PelveLix.LorraLia.multiproc",
            "PelveLix.LorraLia.UserConfigs_*",
            "*.ignore",
            "*.local.json",
            "*.tmp",
        };
    }
}
