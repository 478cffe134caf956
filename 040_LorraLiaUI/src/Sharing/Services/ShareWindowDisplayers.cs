using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using LorraLia.UI.Sharing.ViewModels;

namespace LorraLia.UI.Sharing.Services;

/// <summary>
/// Hands the import arguments to the import screen (the import tab of the main window).
/// </summary>
public sealed class ImportWindowDisplayer : IImportWindowDisplayer
{
    private readonly IImportMessageBoxViewModel viewModel;

    public ImportWindowDisplayer(IImportMessageBoxViewModel viewModel)
    {
        this.viewModel = viewModel;
    }

    public Task ShowDialogFromClipboard()
    {
        return ShowDialog(new ImportWindowArgs { Content = Clipboard.GetText() });
    }

    public async Task ShowDialog(ImportWindowArgs args)
    {
        viewModel.Content = args.Content?.ToString();
        viewModel.Synchronize = args.Synchronize;
        if (args.AutomaticallyDownload)
        {
            await viewModel.DownloadCommand.ExecuteAsync();
        }
    }
}

/// <summary>
/// Hands the item to export to the export screen (the export tab of the main window).
/// </summary>
public sealed class ExportWindowDisplayer : IExportWindowDisplayer
{
    private readonly ExportMessageBoxViewModel viewModel;

    public ExportWindowDisplayer(ExportMessageBoxViewModel viewModel)
    {
        this.viewModel = viewModel;
    }

    public Task ShowDialog(object arg)
    {
        viewModel.Source = arg as IEyeItem ?? throw new ArgumentException($"Only items of the aura tree are exported, got {arg}");
        return Task.CompletedTask;
    }
}

/// <summary>
/// Hands the items to pack to the pack screen (the pack tab of the main window).
/// </summary>
public sealed class PackWindowDisplayer : IPackWindowDisplayer
{
    private readonly PackMessageBoxViewModel viewModel;

    public PackWindowDisplayer(PackMessageBoxViewModel viewModel)
    {
        this.viewModel = viewModel;
    }

    public Task ShowDialog(IReadOnlyList<IEyeItem> items)
    {
        viewModel.Show(items);
        return Task.CompletedTask;
    }
}
