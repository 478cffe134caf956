using System;
using System.ComponentModel;
using LorraLia.Loader.Api;
using LorraLia.Loader.Shared.Api;

namespace LorraLia.Loader.Shared.Services;

/// <summary>
/// Loader service that streams notices and per-request results, answers direct queries, and reports
/// connection state.
/// </summary>
public interface ILoaderService : IConnectionStatus, INotifyPropertyChanged
{
    IObservable<LoaderNotice> WatchNotices();

    IObservable<LicenseResult> WatchResults(ServiceRequest request);

    LicenseResult Request(ServiceQuery query);
}

/// <summary>
/// Raises PropertyChanged so watchers see State change.
/// </summary>
public interface IConnectionStatus : INotifyPropertyChanged
{
    ConnectionState State { get; }
}
