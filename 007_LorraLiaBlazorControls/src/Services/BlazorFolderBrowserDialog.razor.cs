using AntDesign;
using LorraLia.Blazor.Controls.Explorer;
using LorraLia.Blazor.Shared;
using LorraLia.Blazor.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using TordaLor.Blazor.Logging;
using System.Collections.Immutable;
using ILog = TordaLor.Logging.ILog;
using MessageBoxResult = TordaLor.Blazor.Wpf.Models.MessageBoxResult;
using TordaLor;
using TordaLor.Blazor.Modals;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls.Services;

/// <summary>
/// Folder dialog; SelectedPath is settable so callers can pre-set and read the choice.
/// </summary>
public sealed class BlazorFolderBrowserDialog : DisposableReactiveObject, IBlazorFolderBrowserDialog
{
    public string Title { get; set; }
        
    public string InitialDirectory { get; set; }
        
    public string SelectedPath { get; set; }
}
