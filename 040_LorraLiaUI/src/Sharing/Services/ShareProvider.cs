using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using ShareDataPackDownloadPolicy = LorraLia.Loader.Api.ShareDataPackDownloadPolicy;
using ShareInfo = LorraLia.Shared.Sharing.ShareInfo;
using LorraLia.Loader.Shared.Api;
using LorraLia.Shared;
using LorraLia.Shared.Sharing;
using LorraLia.Shared.Sharing.Services;
using RestEase;
using TordaLor.Modularity;

namespace LorraLia.UI.Sharing.Services;

/// <summary>
/// Shares auras through the share server of the settings (ShareProviderConfig) over IShareApi: the content is the
/// shared items' properties as the config serializer writes them (types kept); a share's link is
/// {server}/share/{id}[?revision=N].
/// </summary>
public sealed class ShareProvider : IShareProvider
{
    private readonly IConfigProvider<ShareProviderConfig> configProvider;
    private readonly IConfigSerializer configSerializer;

    public ShareProvider(IConfigProvider<ShareProviderConfig> configProvider, IConfigSerializer configSerializer)
    {
        this.configProvider = configProvider;
        this.configSerializer = configSerializer;
    }

    public string Name => "LorraLia";

    private Uri ServerUri => new(configProvider.ActualConfig.ShareServerUri ?? ShareProviderConfig.DefaultShareServerUri);

    public Uri ToUri(AuraShareId shareId, long? revision = default)
    {
        var uri = new Uri(ServerUri, $"share/{Uri.EscapeDataString(shareId.Value)}");
        return revision == null ? uri : new Uri($"{uri}?revision={revision}");
    }

    public bool TryParse(Uri uri, out AuraShareId shareId, out long? revision)
    {
        shareId = default;
        revision = default;
        var segments = uri?.IsAbsoluteUri == true ? uri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries) : Array.Empty<string>();
        if (segments.Length < 2 || segments[^2] != "share")
        {
            return false;
        }

        shareId = new AuraShareId(Uri.UnescapeDataString(segments[^1]));
        if (long.TryParse(HttpUtility.ParseQueryString(uri.Query)["revision"], out var parsedRevision))
        {
            revision = parsedRevision;
        }

        return true;
    }

    /// <summary>
    /// Publishes the content as a new share; the share server keeps no revisions, so an existing share is not updated.
    /// </summary>
    public async Task<ShareInfoMetadata> Update(ShareInfo info)
    {
        if (!string.IsNullOrEmpty(info.ShareId.Value))
        {
            throw new NotSupportedException($"The share server does not update shares, share {info.ShareId} stays as it is");
        }

        var json = configSerializer.Serialize(info.Content);
        var id = await CreateApi().CreateShare(new ContentRequest { Username = info.UserName, ClientVersion = IShareApi.ClientVersion?.ToString(), Content = json });
        var shareId = new AuraShareId(id.Id);
        return new ShareInfoMetadata
        {
            ShareId = shareId,
            ShareUri = ToUri(shareId),
            UserName = info.UserName,
            ContentLength = json.Length,
            ClientVersion = IShareApi.ClientVersion,
        };
    }

    public async Task<ShareInfo> GetShare(AuraShareId shareId, long? revision = default, ShareDataPackDownloadPolicy downloadPolicy = default, string shareKey = null)
    {
        var record = await ReadShare(shareId);
        return new ShareInfo
        {
            ShareId = shareId,
            ShareUri = ToUri(shareId, revision),
            UserName = record.UserName,
            ContentLength = record.Content?.Length ?? 0,
            Revision = revision ?? 0,
            Content = configSerializer.Deserialize<IAuraProperties[]>(record.Content),
        };
    }

    public async Task<string> GetShareJson(AuraShareId shareId, long? revision = default, ShareDataPackDownloadPolicy downloadPolicy = default, string shareKey = null)
    {
        return (await ReadShare(shareId)).Content;
    }

    public async Task<ShareInfoMetadata> GetShareMetadata(AuraShareId shareId, long? revision = default)
    {
        var record = await ReadShare(shareId);
        return new ShareInfoMetadata
        {
            ShareId = shareId,
            ShareUri = ToUri(shareId, revision),
            UserName = record.UserName,
            ContentLength = record.Content?.Length ?? 0,
            Revision = revision ?? 0,
        };
    }

    private async Task<ShareRecord> ReadShare(AuraShareId shareId)
    {
        try
        {
            return await CreateApi().ReadShare(shareId.Value);
        }
        catch (ApiException e) when (e.StatusCode == HttpStatusCode.NotFound)
        {
            throw new ArgumentException($"Share {shareId} was not found on {ServerUri}", nameof(shareId), e);
        }
    }

    public Task UpdatePackConfig(AuraShareId shareId, PackAurasConfig packConfig)
    {
        throw new NotSupportedException("The share server keeps no pack configurations");
    }

    private IShareApi CreateApi() => RestClient.For<IShareApi>(ServerUri);
}
