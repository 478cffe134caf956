using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using TordaLor.Launcher;
using Xunit;

namespace LorraLia.Tests.TordaLorLauncher;

/// <summary>
/// The launcher's jobs through its own Main; a script stands in for the started program and writes its arguments
/// to "started" in its working directory.
/// </summary>
public sealed class LauncherProgramTests : IDisposable
{
    private readonly DirectoryInfo workDirectory = Directory.CreateTempSubdirectory("launcher-test-");
    private readonly string appPath;

    public LauncherProgramTests()
    {
        appPath = Path.Combine(workDirectory.FullName, "app.sh");
        File.WriteAllText(appPath, "#!/bin/sh\nprintf '%s\\n' \"$@\" > started.tmp && mv started.tmp started\n");
        File.SetUnixFileMode(appPath, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
    }

    public void Dispose() => workDirectory.Delete(recursive: true);

    [Fact]
    public void VersionPrintsTheLauncherVersion()
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            Assert.Equal(0, Program.Main(new[] { "Version" }));
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.Contains(typeof(Program).Assembly.GetName().Version!.ToString(), output.ToString());
    }

    [Fact]
    public void StartAppStartsTheProgramWithItsArguments()
    {
        Assert.Equal(0, Program.Main(new[] { "StartApp", appPath, "first argument", "second" }));

        Assert.Equal("first argument\nsecond", WaitForStarted());
    }

    [Fact]
    public void SwapAppStartsTheProgramAfterTheProcessExits()
    {
        using var running = Process.Start("/bin/sh", new[] { "-c", "sleep 1" })!;

        Assert.Equal(0, Program.Main(new[] { "SwapApp", running.Id.ToString(), appPath, "swapped" }));

        Assert.True(running.HasExited);
        Assert.Equal("swapped", WaitForStarted());
    }

    [Fact]
    public void MissingMethodExitsWithOne()
    {
        Assert.Equal(1, Program.Main(Array.Empty<string>()));
    }

    private string WaitForStarted()
    {
        var path = Path.Combine(workDirectory.FullName, "started");
        for (var i = 0; i < 100 && !File.Exists(path); i++)
        {
            Thread.Sleep(100);
        }

        return File.ReadAllText(path).Trim();
    }
}
