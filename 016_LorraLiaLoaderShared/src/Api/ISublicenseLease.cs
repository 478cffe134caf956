/*
 * Declares a disposable reactive lease for one share id that exposes its grant flag, status,
 * message and last update time.
 */
using LorraLia.Loader.Api;
using LorraLia.Shared.Sharing;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api
{
    public interface ISublicenseLease : IDisposableReactiveObject
    {
        SublicenseLeaseId LeaseId { get; }
        AuraShareId ShareId { get; }
        bool IsGranted { get; }
        SublicenseLeaseGrantStatus Status { get; }
        string Message { get; }
        System.DateTimeOffset LastUpdatedAt { get; }
        /// <summary>
        /// Each emitted value is the lease itself, typed as this interface.
        /// </summary>
        System.IObservable<ISublicenseLease> WhenChanged();
    }
}
