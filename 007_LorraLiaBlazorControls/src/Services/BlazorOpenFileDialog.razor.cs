/*
 * Carries the title, starting directory, default file name and filter for an open-file dialog,
 * plus the last chosen file.
 */
using LorraLia.Blazor.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Collections.Immutable;
using System.IO;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls.Services;

public sealed partial class BlazorOpenFileDialog : DisposableReactiveObject, IBlazorOpenFileDialog
{
    public string Title { get; set; }
    public string InitialDirectory { get; set; }
    public string InitialFileName { get; set; }
    public string Filter { get; set; }

    /// <summary>
    /// Private setter, so only this class records which file was picked.
    /// </summary>
    public FileInfo LastFile { get; private set; }
}
