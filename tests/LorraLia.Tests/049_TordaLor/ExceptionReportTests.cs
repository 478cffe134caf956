using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.UI;
using TordaLor.UI.Providers;
using Xunit;

namespace LorraLia.Tests.TordaLorWpf;

public sealed class ExceptionReportTests : IDisposable
{
    private readonly DirectoryInfo dataDirectory = Directory.CreateTempSubdirectory("tordalor-report-");

    public void Dispose() => dataDirectory.Delete(true);

    [Fact]
    public void ACrashReportHoldsTheExceptionAndEveryWorkingProvidersFiles()
    {
        var arguments = new TestAppArguments(dataDirectory.FullName);
        var config = new ExceptionDialogConfig
        {
            AppName = arguments.AppName,
            Title = "Sample - Crash",
            Timestamp = new DateTime(2024, 1, 5, 13, 7, 9),
            Exception = new InvalidOperationException("boom"),
            ItemProviders = new IExceptionReportItemProvider[] { new FailingProvider(), new SingleFileProvider() },
        };

        using var report = new ExceptionDialogViewModel2(config, new FixedClock(config.Timestamp), arguments, ImmediateScheduler.Instance);

        Assert.True(report.IsReady);
        var items = report.ReportItems.Items.ToArray();
        Assert.Equal(2, items.Length);
        var exceptionItem = Assert.Single(items, x => x.IsRequired);
        Assert.Contains("boom", File.ReadAllText(exceptionItem.Attachment.FullName));
        var providerItem = Assert.Single(items, x => !x.IsRequired);
        Assert.True(providerItem.Attachment.Exists);
        var expectedFolder = Path.Combine(dataDirectory.FullName, "SupportData", "Sample-1.2.3", $"{Environment.ProcessId}-2024.01.05_13.07.09");
        Assert.Equal(expectedFolder, providerItem.Attachment.DirectoryName);
    }

    [Fact]
    public void AReportFolderThatCannotBeMadeStillLeavesTheReportReady()
    {
        // The data directory is taken by a file, so the report folder under it cannot be made.
        var occupied = Path.Combine(dataDirectory.FullName, "occupied");
        File.WriteAllText(occupied, "not a folder");
        var arguments = new TestAppArguments(occupied);
        var config = new ExceptionDialogConfig { AppName = arguments.AppName, Title = "Sample - Crash", Timestamp = DateTime.Now, Exception = new InvalidOperationException("boom") };

        using var report = new ExceptionDialogViewModel2(config, new FixedClock(config.Timestamp), arguments, ImmediateScheduler.Instance);

        Assert.True(report.IsReady);
        Assert.Empty(report.ReportItems.Items);
    }

    [Fact]
    public void AnInvalidConfigIsRejected()
    {
        var arguments = new TestAppArguments(dataDirectory.FullName);

        Assert.Throws<ArgumentException>(() => new ExceptionDialogViewModel2(new ExceptionDialogConfig { Title = "no app name" }, new FixedClock(DateTime.Now), arguments, ImmediateScheduler.Instance));
    }

    [Fact]
    public void RecentLogsAreCopiedNewestFirstAndOnlyTheThreeNewestAreAttached()
    {
        var logs = Directory.CreateDirectory(Path.Combine(dataDirectory.FullName, "Logs", "old"));
        var start = new DateTime(2024, 1, 1);
        for (var i = 0; i < 6; i++)
        {
            var file = new FileInfo(Path.Combine(i < 3 ? logs.Parent!.FullName : logs.FullName, $"log{i}.txt"));
            File.WriteAllText(file.FullName, $"log {i}");
            file.LastWriteTime = start.AddHours(i);
        }

        var target = Directory.CreateDirectory(Path.Combine(dataDirectory.FullName, "report"));
        var items = new RecentFilesReportProvider(new TestAppArguments(dataDirectory.FullName)).Prepare(target).ToArray();

        Assert.Equal(new[] { "log5.txt", "log4.txt", "log3.txt", "log2.txt", "log1.txt" }, items.Select(x => x.Attachment.Name));
        Assert.Equal(new[] { true, true, true, false, false }, items.Select(x => x.Attached));
        Assert.Equal(Path.Combine(target.FullName, "Logs", "old", "log5.txt"), items[0].Attachment.FullName);
        Assert.Equal("log 5", File.ReadAllText(items[0].Attachment.FullName));
    }

    private sealed class FailingProvider : IExceptionReportItemProvider
    {
        public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo targetDirectory) => throw new IOException("provider failed");
    }

    private sealed class SingleFileProvider : IExceptionReportItemProvider
    {
        public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo targetDirectory)
        {
            var file = new FileInfo(Path.Combine(targetDirectory.FullName, "extra.txt"));
            File.WriteAllText(file.FullName, "extra");
            yield return new ExceptionReportItem { Description = "extra", Attachment = file, Attached = true };
        }
    }

    private sealed class FixedClock : IClock
    {
        public FixedClock(DateTime now) => Now = now;

        public DateTime UtcNow => Now.ToUniversalTime();

        public DateTime Now { get; }

        public long Ticks => Now.Ticks;

        public long Frequency => TimeSpan.TicksPerSecond;

        public TimeSpan Elapsed => TimeSpan.Zero;
    }

    private sealed class TestAppArguments : IAppArguments
    {
        public TestAppArguments(string appDataDirectory) => AppDataDirectory = appDataDirectory;

        public string AppName => "Sample";

        public string AppTitle => "Sample v1.2.3";

        public string Version => "1.2.3";

        public string AppDataDirectory { get; }

        public bool IsDebugMode => false;

        public string OverlayTitlePrefix => "[Sample]";
    }
}
