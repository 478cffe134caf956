/*
 * The folder picker contract: set a title and a starting or selected path, then show it to get one
 * DirectoryInfo or an immutable array of them.
 */
using System.IO;
using System.Threading.Tasks;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.Services;

public interface IBlazorFolderBrowserDialog : IDisposableReactiveObject
{
    public string Title { get; set; }

    public string InitialDirectory { get; set; }

    public string SelectedPath { get; set; }
    
    Task<DirectoryInfo> ShowDialog();

    Task<System.Collections.Immutable.ImmutableArray<DirectoryInfo>> ShowDialogMultiselect();
}
