using System.Reactive.Linq;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using LorraLia.UI.Core;
using TordaLor.Common;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Serializing;
using PropertyBinder;
using Unity;

namespace LorraLia.UI.EventViewer;

/// <summary>
/// Immutable snapshot of one event for the log table, with an id for row identity.
/// </summary>
public readonly struct EventLogRecord
{
    /// <summary>
    /// Shared across all records, as a source for ids.
    /// </summary>
    private static long GlobalIdx;
    private readonly long id;
    private readonly AuraEvent source;
    private readonly bool? isActive;
    private readonly bool isHtml;
    private readonly string senderInfo;

    public long Id => id;

    public AuraEvent Event => source;

    /// <summary>
    /// Nullable: null means no active state was recorded.
    /// </summary>
    public bool? IsActive => isActive;

    public bool IsHtml => isHtml;

    public string SenderInfo => senderInfo;

    /// <summary>
    /// The source, and its html flag and sender, are set here; the other fields keep their defaults.
    /// </summary>
    public EventLogRecord(AuraEvent source)
    {
        this.source = source;
        isHtml = source.IsHtml;
        senderInfo = source.SenderInfo;
    }
}
