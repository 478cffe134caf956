/*
 * Nests a revision record with a timestamp, username, and view and download counts inside a Blazor
 * component.
 */
using System;
using TordaLor.Blazor;

namespace LorraLia.Web.Marketplace
{
    public class SharePreview : TordaLor.Blazor.BlazorReactiveComponent
    {
        public readonly record struct ShareRevisionInfo(long Revision, DateTimeOffset Timestamp, string Username, long ViewsCount, long DownloadsCount);
    }
}
