/*
 * The controller contract for the sublicense timeline. Load returns a snapshot; the other calls
 * commit a batch of license changes for one share, reset the hardware of a slot, or open a share.
 * All of these take an optional cancellation token. WhenInvalidated emits Unit signals that carry
 * no data beyond their arrival.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Sharing;

namespace LorraLia.Blazor.Shared.Sublicenses;

public interface ISublicenseTimelineController
{
    SublicenseTimelineCapabilities Capabilities { get; }

    Task<SublicenseTimelineSnapshot> Load(CancellationToken cancellationToken = default);

    /// <summary>
    /// The changes go in as one list for a single share rather than as separate calls.
    /// </summary>
    Task CommitShareChanges(
        AuraShareId shareId,
        IReadOnlyList<SublicenseTimelineLicenseChange> changes,
        CancellationToken cancellationToken = default);

    Task ResetHardware(Guid slotId, CancellationToken cancellationToken = default);

    Task OpenShare(AuraShareId shareId, CancellationToken cancellationToken = default);

    IObservable<Unit> WhenInvalidated();
}
