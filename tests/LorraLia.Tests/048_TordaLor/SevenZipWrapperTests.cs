using System;
using System.IO;
using TordaLor.Services;
using Xunit;

namespace LorraLia.Tests.TordaLorNative;

/// <summary>
/// The wrapper runs 7z.exe from the application folder; here a script stands in for it and records
/// the arguments it was given (and, for "a", adds the first file's path to the archive, as 7z adds
/// entries to an archive that already exists).
/// </summary>
public sealed class SevenZipWrapperTests : IDisposable
{
    private readonly string toolPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");
    private readonly DirectoryInfo workDirectory = Directory.CreateTempSubdirectory("sevenzip-test-");

    public SevenZipWrapperTests()
    {
        File.WriteAllText(toolPath, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$0.args\"\nif [ \"$1\" = a ] && [ \"$CREATE_ARCHIVE\" = 1 ]; then echo \"$4\" >> \"$3\"; fi\n");
        File.SetUnixFileMode(toolPath, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
    }

    [Fact]
    public void ExtractCreatesTheOutputFolderAndAsksToOverwrite()
    {
        var archive = new FileInfo(Path.Combine(workDirectory.FullName, "my archive.7z"));
        var output = new DirectoryInfo(Path.Combine(workDirectory.FullName, "out dir"));

        new SevenZipWrapper().ExtractArchive(new SevenZipExtractArguments(archive, output) { OverwriteAll = true });

        Assert.True(Directory.Exists(output.FullName));
        Assert.Equal(new[] { "x", archive.FullName, "-o" + output.FullName, "-aoa" }, RecordedArguments());
    }

    [Fact]
    public void AddPassesEachFileOnceAfterTheArchive()
    {
        Environment.SetEnvironmentVariable("CREATE_ARCHIVE", "1");
        try
        {
            var archive = new FileInfo(Path.Combine(workDirectory.FullName, "report.7z"));
            var log = new FileInfo(Path.Combine(workDirectory.FullName, "app log.txt"));
            File.WriteAllText(log.FullName, "log");

            new SevenZipWrapper().AddToArchive(archive, new[] { log, new FileInfo(log.FullName) });

            Assert.Equal(new[] { "a", "-ms=on", archive.FullName, log.FullName }, RecordedArguments());
        }
        finally
        {
            Environment.SetEnvironmentVariable("CREATE_ARCHIVE", null);
        }
    }

    [Fact]
    public void AddReplacesAnArchiveLeftAtTheSamePath()
    {
        Environment.SetEnvironmentVariable("CREATE_ARCHIVE", "1");
        try
        {
            var archive = new FileInfo(Path.Combine(workDirectory.FullName, "report.7z"));
            File.WriteAllText(archive.FullName, "old.txt\n");
            var log = new FileInfo(Path.Combine(workDirectory.FullName, "app log.txt"));
            File.WriteAllText(log.FullName, "log");

            new SevenZipWrapper().AddToArchive(archive, new[] { log });

            Assert.Equal(new[] { log.FullName }, File.ReadAllLines(archive.FullName));
        }
        finally
        {
            Environment.SetEnvironmentVariable("CREATE_ARCHIVE", null);
        }
    }

    [Fact]
    public void AddFailsWhenTheToolLeavesNoArchive()
    {
        var archive = new FileInfo(Path.Combine(workDirectory.FullName, "missing.7z"));

        Assert.Throws<FileNotFoundException>(() => new SevenZipWrapper().AddToArchive(archive, Array.Empty<FileInfo>()));
    }

    public void Dispose()
    {
        File.Delete(toolPath);
        File.Delete(toolPath + ".args");
        workDirectory.Delete(true);
    }

    private string[] RecordedArguments()
    {
        return File.ReadAllLines(toolPath + ".args");
    }
}
