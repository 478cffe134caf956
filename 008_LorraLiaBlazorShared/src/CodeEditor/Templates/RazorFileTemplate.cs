/*
 * Builds the starter files for a new Razor dialog component: markup with a Dialog bound to a
 * PopupVisible flag, plus a second file holding only a self-closing tag for that component. The
 * static Generate returns them as UTF-8 EyeProjectFile entries built from a given file name. The
 * instance override first picks a name that no existing project document uses, then creates both
 * files through the project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LorraLia.Repl;
using LorraLia.Scripting.Projects;
using Microsoft.AspNetCore.Components;
using Microsoft.CodeAnalysis;
using TordaLor.Strings;

namespace LorraLia.Blazor.Shared.CodeEditor.Templates;

public sealed record RazorFileTemplate : CodeEditorFileTemplate
{
    /// <summary>
    /// Built from typeof(ComponentBase), so it gives the full type name
    /// "Microsoft.AspNetCore.Components.ComponentBase" without a hard-coded string.
    /// </summary>
    public static readonly string ComponentBaseClassName = $"{typeof(ComponentBase).Namespace}.{nameof(ComponentBase)}";

    public override string Name { get; init; } = "Razor Component Dialog";
    public override CodeFileType FileType { get; init; } = CodeFileType.Razor;

    public override string BaseName { get; } = "Dialog1";

    /// <summary>
    /// The first entry gets the extension of fileName. The second keeps the whole fileName,
    /// extension included, and is passed ".razor".
    /// </summary>
    public static IEnumerable<EyeProjectFile> Generate(string fileName)
    {
        yield return new(
            Path.GetFileNameWithoutExtension(fileName)!,
            Path.GetExtension(fileName),
            Encoding.UTF8.GetBytes(
                """
                  @using BlazorInvokeDotnet.Blazor
                  
                  <Dialog @bind-Visible="PopupVisible">
                    <DialogContent>
                        @* Put your content here *@
                        <h1>Hello World</h1>
                        <br/>
                        
                    </DialogContent>
                  </Dialog>
                  
                  @code {
                    public bool PopupVisible { get; set; } = true;
                  }
                  """
            )
        );
        // The tag uses the bare file name, so "Dialog1.razor" yields "<Dialog1 />".
        yield return new(fileName, ".razor", Encoding.UTF8.GetBytes($"<{Path.GetFileNameWithoutExtension(fileName)} />"));
    }

    public override IEnumerable<CodeFile> Generate(Microsoft.CodeAnalysis.Project project, string? baseNameOverride = null)
    {
        var dialogName = baseNameOverride.IfNullOrEmpty(BaseName);
        var existingFiles = project.Documents.Select(file => file.FilePath).ToArray();
        // Existing names are compared ordinally and case-sensitively, with extensions stripped. A
        // document with a null FilePath never matches.
        if (existingFiles.Any(x => string.Equals(dialogName, Path.GetFileNameWithoutExtension(x))))
        {
            var fileNameNoExtension = dialogName;
            var counter = 1;
            while (existingFiles.Any(x => string.Equals(Path.GetFileNameWithoutExtension(dialogName), Path.GetFileNameWithoutExtension(x))))
            {
                // The pre-increment makes the first suffix 0002. If "Dialog1" is taken, the result
                // is "Dialog10002"; if that is taken too, "Dialog10003", and so on.
                dialogName = $"{fileNameNoExtension}{++counter:0000}";
            }
        }

        // The dialog markup goes into the .razor file. The file created after it shares the same
        // base name.
        yield return project.CreateCodeFile(Path.ChangeExtension(Path.GetFileNameWithoutExtension(dialogName), ".razor"),
                """
                  @using BlazorInvokeDotnet.Blazor
                  
                  <Dialog @bind-Visible="PopupVisible">
                    <DialogContent>
                        @* Put your content here *@
                        <h1>Hello World</h1>
                        <br/>
                        
                    </DialogContent>
                  </Dialog>
                  
                  @code {
                    public bool PopupVisible { get; set; } = true;
                  }
                  """);
        // This file is created under dialogName as it stands, without ChangeExtension.
        yield return project.CreateCodeFile(dialogName, $"<{Path.GetFileNameWithoutExtension(dialogName)} />");
    }
    
    public override string ToString()
    {
        return $"{Name}";
    }
}
