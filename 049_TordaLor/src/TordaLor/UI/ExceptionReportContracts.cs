using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using DynamicData;
using TordaLor.Scaffolding;

namespace TordaLor.UI;

/// <summary>
/// One file of a crash report. Attached items are selected for the report by default; required
/// ones always go into it.
/// </summary>
public sealed class ExceptionReportItem
{
    public string Description { get; set; }

    public FileInfo Attachment { get; set; }

    public bool Attached { get; set; }

    public bool IsRequired { get; set; }

    public string Id => Attachment?.FullName;

    public string Name => Attachment?.Name;
}

/// <summary>
/// Adds files to a crash report, writing them into the report's folder.
/// </summary>
public interface IExceptionReportItemProvider
{
    IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo targetDirectory);
}

/// <summary>
/// Sends a report archive somewhere and returns the id it got there.
/// </summary>
public interface IExceptionReportHandler
{
    Task<string> Handle(FileInfo reportArchive);
}

/// <summary>
/// What the crash dialog shows: a null Exception means a report the user asked for.
/// </summary>
public sealed record ExceptionDialogConfig
{
    public string AppName { get; init; }

    public string Title { get; init; }

    public DateTime Timestamp { get; init; }

    public Exception Exception { get; init; }

    public IExceptionReportHandler ReportHandler { get; init; }

    public IExceptionReportItemProvider[] ItemProviders { get; init; } = Array.Empty<IExceptionReportItemProvider>();

    public bool IsValid => !string.IsNullOrEmpty(AppName) && !string.IsNullOrEmpty(Title) && ItemProviders != null;
}

/// <summary>
/// The files of one report, gathered in the background; IsReady once gathering ends.
/// </summary>
public interface IExceptionDialogViewModel : INotifyPropertyChanged, IDisposable
{
    bool IsReady { get; }

    string Status { get; }

    IObservableList<ExceptionReportItem> ReportItems { get; }
}

/// <summary>
/// Shows the crash dialog and returns when it is closed.
/// </summary>
public interface IExceptionDialogDisplayer
{
    void ShowDialog(ExceptionDialogConfig config);
}

public interface IExceptionReportingService
{
    /// <summary>
    /// Opens the report dialog without a crash.
    /// </summary>
    void ReportProblem();

    /// <summary>
    /// The provider's files go into every later report, until the returned handle is disposed.
    /// </summary>
    IDisposable AddExceptionReportItemProvider(IExceptionReportItemProvider provider);

    void SetReportHandler(IExceptionReportHandler reportHandler);
}

public interface IErrorMonitorViewModel
{
    CommandWrapper ReportProblemCommand { get; }

    CommandWrapper ThrowExceptionCommand { get; }
}

/// <summary>
/// A report item with the user's choice whether it goes into the report.
/// </summary>
public sealed class ExceptionDialogSelectableItem : DisposableReactiveObject
{
    private bool isChecked;

    public ExceptionDialogSelectableItem(ExceptionReportItem item)
    {
        Item = item;
        isChecked = item.Attached;
    }

    public ExceptionReportItem Item { get; }

    public bool IsChecked
    {
        get => isChecked;
        set => RaiseAndSetIfChanged(ref isChecked, value);
    }
}
