/*
 * Carries the title, starting directory and chosen path for the folder-browser dialog behind
 * IBlazorFolderBrowserDialog; all three are plain settable properties with no logic here.
 */
using AntDesign;
using LorraLia.Blazor.Shared;
using LorraLia.Blazor.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Collections.Immutable;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls.Services;

public sealed partial class BlazorFolderBrowserDialog : DisposableReactiveObject, IBlazorFolderBrowserDialog
{
    public string Title { get; set; }
        
    public string InitialDirectory { get; set; }
        
    public string SelectedPath { get; set; }
}
