/*
 * A disposable channel that exposes its connection state, an observable of text messages, and
 * asynchronous sending.
 */
using System;
using System.Threading.Tasks;
using LorraLia.Loader.Api;
using LorraLia.Loader.Shared.Api;

namespace LorraLia.NetworkAuras.Services;

public interface IMessageChannel : IDisposable
{
    ConnectionState State { get; }
    IObservable<TextMessage> SubscribeToChannel();
    Task SendMessage(string message);
}
