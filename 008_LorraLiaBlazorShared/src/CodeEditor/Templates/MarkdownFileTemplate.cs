/*
 * Template that yields one Markdown code file, named from readme.md or an override, with its body
 * read from an embedded resource.
 */
using System.Collections.Generic;
using System.Reflection;
using LorraLia.Repl;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.CodeEditor.Templates;

public sealed record MarkdownFileTemplate : CodeEditorFileTemplate
{
    public override string Name { get; init; } = "Markdown Document";

    public override CodeFileType FileType { get; init; } = CodeFileType.Markdown;

    public override string BaseName => "readme.md";

    /// <summary>
    /// Runs lazily as an iterator, so a missing resource throws on enumeration rather than on the
    /// call.
    /// </summary>
    public override IEnumerable<CodeFile> Generate(Project project, string? baseNameOverride = null)
    {
        var fileBaseName = baseNameOverride ?? BaseName;
        // The file takes the first name derived from the base name that the project does not hold yet.
        var fileName = project.GetCodeFileName(fileBaseName);
        if (!Assembly.GetExecutingAssembly().TryFindEmbeddedResource("markdown-template.md", out var resourceStream))
        {
            throw new InvalidOperationException(
                $"Failed to generate code file - could not find embedded resource with template body: markdown-template.md "
            );
        }

        // The stream is disposed when the enumerator moves past the yield or is disposed, so the
        // file is created before the stream closes.
        using (resourceStream)
        {
            var buildBody = resourceStream.ReadToEnd();

            yield return project.CreateCodeFile(fileName, buildBody);
        }
    }
}
