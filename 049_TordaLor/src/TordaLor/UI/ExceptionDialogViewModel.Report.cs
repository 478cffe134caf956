using System;
using System.Reactive.Linq;
using System.Windows;
using DynamicData;
using ReactiveUI;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.UI;

internal sealed partial class ExceptionDialogViewModel
{
    /// <summary>
    /// The dialog over a gathered report: required items go into every archive, the others are
    /// listed as Attachments for the user to pick.
    /// </summary>
    public ExceptionDialogViewModel(
        ICloseController closeController,
        IExceptionDialogViewModel exceptionDialogapi,
        IAppArguments appArguments,
        IUniqueIdGenerator idGenerator,
        ISevenZipWrapper sevenZipWrapper)
    {
        this.exceptionDialogapi = exceptionDialogapi;
        this.appArguments = appArguments;
        this.idGenerator = idGenerator;
        this.sevenZipWrapper = sevenZipWrapper;

        exceptionDialogapi.ReportItems
            .Connect()
            .Filter(x => !x.IsRequired)
            .Transform(x => new ExceptionDialogSelectableItem(x))
            .Bind(out attachments)
            .Subscribe()
            .AddTo(Anchors);

        this.WhenAnyValue(x => x.Config)
            .Where(x => x != null)
            .Subscribe(x =>
            {
                title = x.Title;
                appName = x.AppName;
                RaisePropertyChanged(nameof(Title));
                RaisePropertyChanged(nameof(AppName));
            })
            .AddTo(Anchors);

        closeCommand = CommandWrapper.Create(closeController.Close);
        saveReportCommand = CommandWrapper.Create(SaveReport);
        sendReportCommand = CommandWrapper.Create(SendReport);
        copyStatusToClipboard = CommandWrapper.Create(() => Clipboard.SetText(Status ?? string.Empty));
    }

    /// <summary>
    /// E.g. App-1.2.3-crash-20240105_130709-1a2b3c.7z.
    /// </summary>
    private string BuildReportFileName()
    {
        var timestamp = Config?.Timestamp ?? DateTime.Now;
        return $"{appArguments.AppName}-{appArguments.Version}-{(Config?.Exception == null ? "report" : "crash")}-{timestamp:yyyyMMdd_HHmmss}-{idGenerator.Next()}.7z";
    }
}
