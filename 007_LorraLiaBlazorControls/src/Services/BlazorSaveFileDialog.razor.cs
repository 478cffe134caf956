/*
 * Carries the title, starting directory, suggested file name and filter for a save-file dialog,
 * together with the file last chosen, behind IBlazorSaveFileDialog.
 */
using AntDesign;
using LorraLia.Blazor.Shared.Services;
using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.IO;
using TordaLor;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls.Services;

public sealed partial class BlazorSaveFileDialog : DisposableReactiveObject, IBlazorSaveFileDialog
{
    public string Title { get; set; }
        
    public string InitialDirectory { get; set; }
        
    public string InitialFileName { get; set; }

    public string Filter { get; set; }

    /// <summary>
    /// Only this class can set it; callers read it after the dialog has run.
    /// </summary>
    public FileInfo LastFile { get; private set; }
}
