/*
 * Stores the current foreground window handle and raises a change notification only when a
 * different handle is assigned.
 */
using System;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowWatcher : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
	private IWindowHandle foregroundWindow;

	public IWindowHandle ForegroundWindow
	{
		get
		{
			return foregroundWindow;
		}
		private set
		{
			// The static object.Equals accepts nulls, so assigning an equal handle or null twice
			// raises no notification.
			if (object.Equals(foregroundWindow, value))
			{
				return;
			}
			foregroundWindow = value;
			this.RaisePropertyChanged("ForegroundWindow");
		}
	}

	private static readonly TimeSpan ThrottlingPeriod = TimeSpan.FromMilliseconds(250.0);
}
