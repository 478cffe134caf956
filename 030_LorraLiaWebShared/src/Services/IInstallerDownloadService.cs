/*
 * Exposes DynamicData observable lists of alpha and stable installer files, plus their latest
 * entries, which are nullable.
 */
using DynamicData;

namespace LorraLia.Web.Shared.Services;

public interface IInstallerDownloadService
{
    IObservableList<NginxIndexFileInfo> FilesAlpha { get; }

    IObservableList<NginxIndexFileInfo> FilesStable { get; }

    NginxIndexFileInfo? LatestAlpha { get; }

    NginxIndexFileInfo? LatestStable { get; }
}
