using AntDesign;
using LorraLia.Blazor.Shared.Services;
using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using TordaLor.Blazor.Logging;
using System.IO;
using ILog = TordaLor.Logging.ILog;
using MessageBoxResult = TordaLor.Blazor.Wpf.Models.MessageBoxResult;
using TordaLor;
using TordaLor.Blazor.Modals;
using TordaLor.Blazor.Modals.Models;
using TordaLor.Milestones;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls.Services;

/// <summary>
/// Save dialog settings; LastFile is get-only so it stays null unless set internally.
/// </summary>
public sealed class BlazorSaveFileDialog : DisposableReactiveObject, IBlazorSaveFileDialog
{
    public string Title { get; set; }
        
    public string InitialDirectory { get; set; }
        
    public string InitialFileName { get; set; }

    /// <summary>
    /// Filter string for file types shown.
    /// </summary>
    public string Filter { get; set; }

    public FileInfo LastFile { get; }
}
