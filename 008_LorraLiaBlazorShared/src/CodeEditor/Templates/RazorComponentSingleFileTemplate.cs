/*
 * Template that yields one single-file Blazor component, whose body comes from an embedded
 * resource and whose name the project derives from component.razor or an override.
 */
using System.Collections.Generic;
using System.Reflection;
using LorraLia.Blazor.Shared.CodeEditor.Completion;
using LorraLia.Repl;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.CodeEditor.Templates;

public sealed record RazorComponentSingleFileTemplate : CodeEditorFileTemplate
{
    /// <summary>
    /// Fully qualified base class name, joined with a dot: a namespace A.B and class C give A.B.C.
    /// </summary>
    public static readonly string ComponentBaseClassName =
        WorkspaceConstants.ReplComponentNamespace + '.' + WorkspaceConstants.ReplComponentBaseClassName;

    public override string Name { get; init; } = "Single-file Blazor Component";

    public override CodeFileType FileType { get; init; } = CodeFileType.BlazorComponent;

    public override string BaseName => "component.razor";

    /// <summary>
    /// Lazy iterator: nothing, not even the exception for a missing resource, runs until the
    /// sequence is enumerated.
    /// </summary>
    public override IEnumerable<CodeFile> Generate(Project project, string? baseNameOverride = null)
    {
        var fileBaseName = baseNameOverride ?? BaseName;
        var fileName = project.GetCodeFileName(fileBaseName);
        if (!Assembly.GetExecutingAssembly().TryFindEmbeddedResource("blazor-single-file.razor", out var resourceStream))
        {
            throw new InvalidOperationException(
                $"Failed to generate code file - could not find embedded resource with razor component template body: blazor-single-file.razor "
            );
        }

        using (resourceStream)
        {
            // The whole resource is read into one string before the file is created.
            var buildBody = resourceStream.ReadToEnd();
            yield return project.CreateCodeFile(fileName, buildBody);
        }
    }
}
