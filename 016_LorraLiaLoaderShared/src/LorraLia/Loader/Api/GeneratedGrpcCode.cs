/*
 * Defines two protobuf enums: how sublicenses are allocated, and the status a sublicense lease
 * grant can end in. The OriginalName attributes keep each member tied to its schema label.
 */
using Google.Protobuf.Reflection;

namespace LorraLia.Loader.Api
{
    public enum SublicenseAllocationModeKind
    {
        /// <summary>
        /// Zero is the protobuf default, so an unset allocation mode reads as parallel.
        /// </summary>
        [OriginalName("SublicenseAllocationParallel")]
        SublicenseAllocationParallel = 0,
        [OriginalName("SublicenseAllocationSequential")]
        SublicenseAllocationSequential = 1,
    }
    public enum SublicenseLeaseGrantStatus
    {
        /// <summary>
        /// Zero is the default, so a status that was never set reads as pending.
        /// </summary>
        [OriginalName("LeasePending")]
        LeasePending = 0,
        [OriginalName("LeaseGranted")]
        LeaseGranted = 1,
        [OriginalName("LeaseReleased")]
        LeaseReleased = 2,
        [OriginalName("LeaseNotOwned")]
        LeaseNotOwned = 3,
        [OriginalName("LeaseExpired")]
        LeaseExpired = 4,
        [OriginalName("LeaseUserFrozen")]
        LeaseUserFrozen = 5,
        [OriginalName("LeaseAdminFrozen")]
        LeaseAdminFrozen = 6,
        [OriginalName("LeaseSequentiallyQueued")]
        LeaseSequentiallyQueued = 7,
        [OriginalName("LeaseNoCapacity")]
        LeaseNoCapacity = 8,
        [OriginalName("LeaseHwidMismatch")]
        LeaseHwidMismatch = 9,
    }
}
