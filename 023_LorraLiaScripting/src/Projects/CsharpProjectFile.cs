/*
 * Exposes a project's references and files as read-only lists, and treats paths outside the
 * project directory or matching a cached pattern as ignored.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DynamicData;
using LorraLia.Repl;
using LorraLia.Scripting.Dto;
using LorraLia.Scripting.Projects.Visitors;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using TordaLor.Extensions;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.StaticFiles;
using Unity;

namespace LorraLia.Scripting.Projects
{
    public sealed partial class CsharpProjectFile : DisposableReactiveObjectWithLogger
    {
        /// <summary>
        /// Leaves the ignore pattern cache untouched, so IsIgnored keeps its patterns after
        /// clearing.
        /// </summary>
        public void Clear()
        {
            packageReferences.Clear();
            projectReferences.Clear();
            userDefinedFiles.Clear();
        }

        public IReadOnlyList<CsharpPackageReference> PackageReferences => packageReferences.Items;

        public IReadOnlyList<CsharpProjectReference> ProjectReferences => projectReferences.Items;
        public IReadOnlyList<FileInfo> Files => userDefinedFiles.Items;
        /// <summary>
        /// Copies the keys into a new array, a snapshot that later cache changes don't alter.
        /// </summary>
        public IReadOnlyList<string> IgnorePatterns => ignoredPatternsCache.Keys.ToArray();
        public FileInfo ProjectFile { get; }

        public bool IsIgnored(string filePath)
        {
            return IsIgnored(new FileInfo(filePath));
        }

        public bool IsIgnored(FileInfo file)
        {
            // The directory check runs first: with the project in /p, /q/x.cs is ignored before
            // any pattern is tried.
            return !file.IsSubPath(ProjectFile.Directory!) || ignoredPatternsCache.Keys.Any(x => x.IsMatch(file.FullName));
        }
    }
}
