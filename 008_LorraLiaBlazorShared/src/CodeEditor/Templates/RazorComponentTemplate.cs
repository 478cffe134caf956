/*
 * Template that yields one Blazor component file from an embedded resource; unlike the single-file
 * template, it also sets a name suffix.
 */
using System.Collections.Generic;
using System.Reflection;
using LorraLia.Blazor.Shared.CodeEditor.Completion;
using LorraLia.Repl;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.CodeEditor.Templates;

public sealed record RazorComponentTemplate : CodeEditorFileTemplate
{
    /// <summary>
    /// Joined with a dot into a fully qualified name, so namespace A.B and class C become A.B.C.
    /// </summary>
    public static readonly string ComponentBaseClassName =
        WorkspaceConstants.ReplComponentNamespace + '.' + WorkspaceConstants.ReplComponentBaseClassName;

    public override string Name { get; init; } = "Blazor Component";

    public override string NameSuffix { get; init; } = "Component";

    public override CodeFileType FileType { get; init; } = CodeFileType.BlazorComponent;

    public override string BaseName => "component.razor";

    /// <summary>
    /// Deferred like every iterator method: the name lookup and the resource check happen on first
    /// enumeration, and a missing resource throws there.
    /// </summary>
    public override IEnumerable<CodeFile> Generate(Project project, string? baseNameOverride = null)
    {
        var fileBaseName = baseNameOverride ?? BaseName;
        var fileName = project.GetCodeFileName(fileBaseName);
        if (!Assembly.GetExecutingAssembly().TryFindEmbeddedResource("blazor-component.razor", out var resourceStream))
        {
            throw new InvalidOperationException(
                $"Failed to generate code file - could not find embedded resource with razor component template body: blazor-component.razor "
            );
        }

        // The using block closes the stream once enumeration resumes past the yield or the
        // enumerator is disposed.
        using (resourceStream)
        {
            var buildBody = resourceStream.ReadToEnd();
            yield return project.CreateCodeFile(fileName, buildBody);
        }
    }
}
