using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Concurrency;
using LorraLia.Tests.UI;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.UI;
using Unity;
using Xunit;

namespace LorraLia.Tests.TordaLorWpf;

public sealed class CrashDialogTests : IDisposable
{
    private readonly DirectoryInfo dataDirectory = Directory.CreateTempSubdirectory("lorralia-crash-");

    public void Dispose() => dataDirectory.Delete(true);

    [Fact]
    public void TheStartMakesTheCrashDialogOverTheReportOfAnException()
    {
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory.FullName);
        var config = new ExceptionDialogConfig
        {
            AppName = "LorraLia",
            Title = "LorraLia - Crash",
            Timestamp = DateTime.Now,
            Exception = new InvalidOperationException("boom"),
            ItemProviders = new IExceptionReportItemProvider[] { new ExtraFileProvider() },
        };
        using var report = new ExceptionDialogViewModel2(config, container.Resolve<IClock>(), container.Resolve<IAppArguments>(), ImmediateScheduler.Instance);
        var closed = false;

        using var dialog = container.Resolve<IFactory<ExceptionDialogViewModel, ICloseController, IExceptionDialogViewModel>>()
            .Create(new CloseController(() => closed = true), report);
        dialog.Config = config;

        Assert.Equal("LorraLia - Crash", dialog.Title);
        var attachment = Assert.Single(dialog.Attachments);
        Assert.Equal("extra.txt", attachment.Item.Attachment.Name);
        dialog.CloseCommand.Execute(null);
        Assert.True(closed);
    }

    private sealed class ExtraFileProvider : IExceptionReportItemProvider
    {
        public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo targetDirectory)
        {
            var file = new FileInfo(Path.Combine(targetDirectory.FullName, "extra.txt"));
            File.WriteAllText(file.FullName, "extra");
            yield return new ExceptionReportItem { Description = "extra", Attachment = file, Attached = true };
        }
    }
}
