/*
 * Base record for templates that generate code files for a REPL project; subclasses supply a Name
 * and the files, and can pick a free file name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using LorraLia.Web.Repl;
using LorraLia.Web.Repl.Shared;
using JetBrains.Annotations;
using TordaLor;
using TordaLor.Scaffolding;

namespace LorraLia.Scripting.Projects;

[UsedImplicitly]
public abstract record ReplTemplate
{
    public abstract string Name { get; init; }

    public abstract IEnumerable<CodeFile> Generate(IReplProject project);

    /// <summary>
    /// Tries baseName.cs, then baseName1.cs through baseName4.cs, comparing each case-insensitively
    /// with every file's FullPath; the returned name includes the .cs extension. With Foo.cs and
    /// Foo1.cs taken, it returns Foo2.cs; if all five are taken, it returns Test plus a new GUID
    /// plus .cs.
    /// </summary>
    protected static string PickFileNameWithoutExtension(IReplProject project, string baseName)
    {
        var filePath = baseName + ".cs";
        for (var i = 1; i < 5; i++)
        {
            if (!project.Files.Items.Any(x => string.Equals(x.FullPath, filePath, StringComparison.InvariantCultureIgnoreCase)))
            {
                return filePath;
            }
            filePath = $"{baseName}{i}.cs";
        }
        return $"Test{Guid.NewGuid()}.cs";
    }
}
