/*
 * Settings shared by the open and save file dialogs: title, starting folder, starting file name
 * and filter.
 */
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.Services;

public interface IBlazorFileDialog : IDisposableReactiveObject
{
    public string Title { get; set; }
    
    public string InitialDirectory { get; set; }
    
    public string InitialFileName { get; set; }

    public string Filter { get; set; }
}
