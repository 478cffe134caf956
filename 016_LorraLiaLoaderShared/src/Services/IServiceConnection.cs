using System;
using System.ComponentModel;
using LorraLia.Loader.Api;

namespace LorraLia.Loader.Shared.Services
{
	/// <summary>
	/// A service connection exposes its state changes as an observable. Sending with options yields
	/// an observable of responses, while Send returns a single response.
	/// </summary>
	public interface IServiceConnection : IConnectionStatus, INotifyPropertyChanged
	{
		IObservable<StateChange> GetStateChanges();

		IObservable<ServiceResponse> SendWithOptions(RequestOptions request);

		ServiceResponse Send(Request request);
	}
	/// <summary>
	/// Reports connection state and raises property-change notifications when it changes.
	/// </summary>
	public interface IConnectionStatus : INotifyPropertyChanged
	{
		LorraLia.Loader.Shared.Api.ConnectionState State { get; }
	}
}
