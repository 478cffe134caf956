using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Threading.Tasks;
using LorraLia.Tests.UI;
using TordaLor.Modularity;
using TordaLor.Squirrel.Updater;
using Unity;
using Xunit;

namespace LorraLia.Tests.Squirrel;

public class UpdaterTests : IDisposable
{
    private readonly DirectoryInfo source = Directory.CreateTempSubdirectory("squirrel-source");
    private readonly DirectoryInfo data = Directory.CreateTempSubdirectory("squirrel-data");
    private readonly UnityContainer container;
    private readonly WindowsUpdater updater;
    private readonly Version current;

    public UpdaterTests()
    {
        using (var first = StartContainer.Create("--appDataDirectory", data.FullName))
        {
            var settings = first.Resolve<IConfigProvider<UpdateSettingsConfig>>();
            settings.Save(settings.ActualConfig with { UpdateSource = new UpdateSourceInfo { Id = "local", Uri = new Uri(source.FullName).AbsoluteUri } });
        }

        container = StartContainer.Create("--appDataDirectory", data.FullName);
        updater = container.Resolve<WindowsUpdater>();
        current = Version.Parse(container.Resolve<IAppArguments>().Version);
    }

    public void Dispose()
    {
        container.Dispose();
        source.Delete(true);
        data.Delete(true);
        Directory.Delete(Path.Combine(updater.RootDirectory, "packages"), true);
        foreach (var folder in Directory.GetDirectories(updater.RootDirectory, "app-*"))
        {
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// A package holding LorraLia.exe with the version as its text, listed in the source's RELEASES.
    /// </summary>
    private void AddRelease(Version version, string sha1 = null)
    {
        var name = $"LorraLia-{version}-full.nupkg";
        var package = Path.Combine(source.FullName, name);
        using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
        using (var writer = new StreamWriter(zip.CreateEntry("LorraLia.exe").Open()))
        {
            writer.Write(version.ToString());
        }

        sha1 ??= Convert.ToHexString(SHA1.HashData(File.ReadAllBytes(package)));
        File.AppendAllText(Path.Combine(source.FullName, "RELEASES"), $"{sha1} {name} {new FileInfo(package).Length}\n");
    }

    [Fact]
    public async Task TheNewestReleaseAboveTheRunningVersionIsDownloadedAndAppliedIntoANewVersionFolder()
    {
        var newer = new Version(current.Major + 1, 0, 0);
        AddRelease(current);
        AddRelease(newer);

        var update = await updater.CheckForUpdates();
        Assert.Equal(newer, update.FutureReleaseEntry.Version.Version);
        var folder = await updater.DownloadAndApply(update, null);

        Assert.Equal(Path.Combine(updater.RootDirectory, $"app-{newer}"), folder);
        Assert.Equal(newer.ToString(), File.ReadAllText(Path.Combine(folder, "LorraLia.exe")));
    }

    [Fact]
    public async Task WithoutANewerReleaseTheUpdaterWindowReportsUpToDate()
    {
        AddRelease(current);
        var viewModel = (UpdaterWindowViewModel) container.Resolve<IUpdaterWindowViewModel>();

        await viewModel.CheckForUpdatesCommand.ExecuteAsync();

        Assert.Equal($"Version {current} is up to date", viewModel.Status);
    }

    [Fact]
    public async Task APackageWhoseChecksumDiffersFromTheReleaseListIsRefused()
    {
        var newer = new Version(current.Major + 1, 0, 0);
        AddRelease(newer, new string('0', 40));

        var update = await updater.CheckForUpdates();
        await Assert.ThrowsAsync<InvalidDataException>(() => updater.DownloadAndApply(update, null));

        Assert.False(Directory.Exists(Path.Combine(updater.RootDirectory, $"app-{newer}")));
    }
}
