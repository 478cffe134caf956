/*
 * The open-file dialog contract, returning one FileInfo or an immutable array of them, plus a
 * LastFile property.
 */
using System.Collections.Immutable;
using System.IO;
using System.Threading.Tasks;

namespace LorraLia.Blazor.Shared.Services;

public interface IBlazorOpenFileDialog : IBlazorFileDialog
{
    Task<FileInfo> ShowDialog();

    Task<ImmutableArray<FileInfo>> ShowDialogMultiselect();
    
    FileInfo LastFile { get; }
}
