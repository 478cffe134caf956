using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LorraLia.Blazor.Controls.Services;

public sealed partial class BlazorOpenFileDialog
{
    /// <summary>
    /// Asks for one existing file; null when the user cancels.
    /// </summary>
    public Task<FileInfo> ShowDialog()
    {
        var files = Show(multiselect: false);
        return Task.FromResult(files.IsEmpty ? null : files[0]);
    }

    /// <summary>
    /// Asks for any number of existing files; empty when the user cancels.
    /// </summary>
    public Task<ImmutableArray<FileInfo>> ShowDialogMultiselect()
    {
        return Task.FromResult(Show(multiselect: true));
    }

    private ImmutableArray<FileInfo> Show(bool multiselect)
    {
        using var dialog = new OpenFileDialog
        {
            Title = Title,
            InitialDirectory = InitialDirectory,
            FileName = InitialFileName,
            Filter = Filter,
            Multiselect = multiselect,
            CheckFileExists = true,
        };
        if (dialog.ShowDialog() != DialogResult.OK)
        {
            return ImmutableArray<FileInfo>.Empty;
        }

        var files = dialog.FileNames.Select(x => new FileInfo(x)).ToImmutableArray();
        LastFile = files.LastOrDefault();
        return files;
    }
}

public sealed partial class BlazorSaveFileDialog
{
    /// <summary>
    /// Asks where to save; null when the user cancels.
    /// </summary>
    public Task<FileInfo> ShowDialog()
    {
        using var dialog = new SaveFileDialog
        {
            Title = Title,
            InitialDirectory = InitialDirectory,
            FileName = InitialFileName,
            Filter = Filter,
        };
        if (dialog.ShowDialog() != DialogResult.OK)
        {
            return Task.FromResult<FileInfo>(null);
        }

        LastFile = new FileInfo(dialog.FileName);
        return Task.FromResult(LastFile);
    }
}

public sealed partial class BlazorFolderBrowserDialog
{
    /// <summary>
    /// Asks for one folder and keeps it in SelectedPath; null when the user cancels.
    /// </summary>
    public Task<DirectoryInfo> ShowDialog()
    {
        var folders = Show(multiselect: false);
        return Task.FromResult(folders.IsEmpty ? null : folders[0]);
    }

    /// <summary>
    /// Asks for any number of folders; empty when the user cancels.
    /// </summary>
    public Task<ImmutableArray<DirectoryInfo>> ShowDialogMultiselect()
    {
        return Task.FromResult(Show(multiselect: true));
    }

    private ImmutableArray<DirectoryInfo> Show(bool multiselect)
    {
        using var dialog = new FolderBrowserDialog
        {
            Description = Title,
            UseDescriptionForTitle = true,
            InitialDirectory = InitialDirectory,
            SelectedPath = SelectedPath,
            Multiselect = multiselect,
        };
        if (dialog.ShowDialog() != DialogResult.OK)
        {
            return ImmutableArray<DirectoryInfo>.Empty;
        }

        SelectedPath = dialog.SelectedPath;
        return dialog.SelectedPaths.Select(x => new DirectoryInfo(x)).ToImmutableArray();
    }
}
