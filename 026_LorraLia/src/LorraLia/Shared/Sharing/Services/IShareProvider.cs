/*
 * Contract for a named sharing backend. It converts share ids and optional revisions to and from
 * URIs, and fetches a share as an object, as raw JSON or as metadata only. It also pushes share
 * updates and pack configuration changes.
 */
using System;
using System.Threading.Tasks;
using LorraLia.Loader.Api;
using LorraLia.Shared.Sharing;

namespace LorraLia.Shared.Sharing.Services;

public interface IShareProvider
{
    string Name { get; }

    Uri ToUri(AuraShareId shareId, long? revision = default);

    bool TryParse(Uri uri, out AuraShareId shareId, out long? revision);
    
    Task<ShareInfoMetadata> Update(ShareInfo info);

    /// <summary>
    /// When callers omit them, revision is null, the download policy takes its default value and
    /// the share key is null; GetShareJson uses the same defaults.
    /// </summary>
    Task<ShareInfo> GetShare(AuraShareId shareId, long? revision = default, ShareDataPackDownloadPolicy downloadPolicy = default, string shareKey = null);   
    
    Task<string> GetShareJson(AuraShareId shareId, long? revision = default, ShareDataPackDownloadPolicy downloadPolicy = default, string shareKey = null);    

    Task<ShareInfoMetadata> GetShareMetadata(AuraShareId shareId, long? revision = default);
    
    Task UpdatePackConfig(AuraShareId shareId, PackAurasConfig packConfig);
}
