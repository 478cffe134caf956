/*
 * Wraps an AuraEvent in a struct with a process-wide unique id and copies of the event's HTML flag
 * and sender info.
 */
using System.Threading;
using LorraLia.Shared.Services;

namespace LorraLia.Blazor.Controls.EventViewer;

public readonly struct EventLogRecord
{
    /// <summary>
    /// Shared by all records. The first record created gets id 1.
    /// </summary>
    private static long GlobalIdx;
    private readonly long id;
    private readonly LorraLia.Shared.Services.AuraEvent source;
    private readonly bool? isActive;
    private readonly bool isHtml;
    private readonly string senderInfo;

    public long Id => id;
    
    public AuraEvent Event => source;
    
    public bool? IsActive => isActive;
    
    public bool IsHtml => isHtml;
    
    public string SenderInfo => senderInfo;

    public EventLogRecord(LorraLia.Shared.Services.AuraEvent source)
    {
        // Interlocked.Increment keeps ids unique and increasing even when records are built on
        // several threads at once.
        id = Interlocked.Increment(ref GlobalIdx);
        this.source = source;
        isHtml = source.IsHtml;
        senderInfo = source.SenderInfo;
    }
}
