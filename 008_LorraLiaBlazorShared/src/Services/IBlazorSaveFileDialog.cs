/*
 * The save-file dialog contract, returning one FileInfo, plus a LastFile property.
 */
using System.IO;
using System.Threading.Tasks;

namespace LorraLia.Blazor.Shared.Services;

public interface IBlazorSaveFileDialog : IBlazorFileDialog
{
    Task<FileInfo> ShowDialog();

    FileInfo LastFile { get; }
}
