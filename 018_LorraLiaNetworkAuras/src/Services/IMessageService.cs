/*
 * Declares a service that hands out message channels by string identifier and raises
 * property-change notifications.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Net.WebSockets;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using DynamicData;
using LorraLia.Loader.Shared;
using LorraLia.Loader.Shared.Api;
using LorraLia.Shared.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using LorraLia.Loader.Api;
using TordaLor.Common;
using TordaLor.Native;

namespace LorraLia.NetworkAuras.Services;

public interface IMessageService : INotifyPropertyChanged
{
    /// <summary>
    /// Each caller passes a channel identifier and gets back an IMessageChannel, which callers can
    /// dispose.
    /// </summary>
    IMessageChannel GetOrAdd(string channelId);
}
