/*
 * Template that yields one JavaScript code file for a project, taking its body from an embedded
 * resource and its file name from the project, derived from the base name.
 */
using System.Collections.Generic;
using System.Reflection;
using LorraLia.Blazor.Shared.CodeEditor.Completion;
using LorraLia.Repl;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.CodeEditor.Templates;

public sealed record JavascriptFileTemplate : CodeEditorFileTemplate
{
    public override string Name { get; init; } = "Javascript Document";

    public override CodeFileType FileType { get; init; } = CodeFileType.JavaScript;

    public override string BaseName => "script.js";

    /// <summary>
    /// An iterator method: the name lookup, the resource search and any exception run only when the
    /// result is enumerated, not when Generate is called.
    /// </summary>
    public override IEnumerable<CodeFile> Generate(Project project, string? baseNameOverride = null)
    {
        var fileBaseName = baseNameOverride ?? BaseName;
        var fileName = project.GetCodeFileName(fileBaseName);
        if (!Assembly.GetExecutingAssembly().TryFindEmbeddedResource("javascript-template.js", out var resourceStream))
        {
            throw new InvalidOperationException(
                $"Failed to generate code file - could not find embedded resource with template body: javascript-template.js "
            );
        }

        using (resourceStream)
        {
            var buildBody = resourceStream.ReadToEnd();

            yield return project.CreateCodeFile(fileName, buildBody);
        }
    }
}
