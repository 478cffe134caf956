/*
 * Works out which file name and language to show for a project. Each time parameters are set, it
 * hands the project and PreferredFileName to EyeProjectProperties.DetectCodeFile and falls back to
 * the Language parameter.
 */
using LorraLia.Scripting.Projects;
using Microsoft.AspNetCore.Components;

namespace LorraLia.Blazor.Shared.Controls;

public partial class ProjectCodePreview : ComponentBase
{
    [Parameter]
    public EyeProjectProperties? ProjectProperties { get; set; }

    [Parameter]
    public string PreferredFileName { get; set; } = string.Empty;

    [Parameter]
    public string Language { get; set; } = "csharp";

    [Parameter]
    public string FileLabel { get; set; } = "Main file";

    [Parameter]
    public string EmptyText { get; set; } = "No recognizable project code is stored in this capsule.";

    [Parameter]
    public string CodeBlockClass { get; set; } = "border rounded-3";

    protected override void OnParametersSet()
    {
        // With no project, the file name is cleared and the Language parameter is used as is.
        if (ProjectProperties == null)
        {
            DetectedFileName = string.Empty;
            DetectedLanguage = Language;
            return;
        }

        var detected = EyeProjectProperties.DetectCodeFile(ProjectProperties, PreferredFileName);
        // A null detection result gives an empty file name and the Language parameter as the
        // language.
        DetectedFileName = detected?.FileName ?? string.Empty;
        DetectedLanguage = detected?.Language ?? Language;
    }
}
