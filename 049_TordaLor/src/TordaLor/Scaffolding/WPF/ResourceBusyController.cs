using System;
using System.ComponentModel;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows.Threading;
using PropertyBinder;
using TordaLor.Common;
using TordaLor.Logging;
using TordaLor.Scaffolding.WPF;
using TordaLor.Services;
using ReactiveUI;

namespace TordaLor.Scaffolding.WPF
{
	/// <summary>
	/// Shared resource latch allows binding to it's state either by subscribing to <see cref="INotifyPropertyChanged.PropertyChanged"/> event
	/// or one-time access to the current value of <see cref="IsBusy"/> property.
	/// Resource latch represents a shared component which should be leased by someone if needed via calling to <see cref="Busy"/> method.
	/// </summary>
	internal sealed class ResourceBusyController : DisposableReactiveObject, IUiSharedResourceLatch, IPauseController, INotifyPropertyChanged, IBusyController
	{
		/// <summary>
		/// Static, so the binding rules are built once in the static constructor and shared by
		/// every instance.
		/// </summary>
		private static readonly Binder<ResourceBusyController> Binder;

		private readonly Dispatcher dispatcher;
		private readonly SerialDisposable activeAnchors;
		private readonly ISharedResourceLatch busyLatch;
		private readonly ISharedResourceLatch pauseLatch;
		private readonly IScheduler scheduler;
		private readonly IFluentLog log;
		private bool isBusy;
		private bool isPaused;
		static ResourceBusyController()
		{
			Binder = new Binder<ResourceBusyController>();
			// Mirrors the pause latch's busy state under the name of IsPaused.
			Binder.Bind(x => x.pauseLatch.IsBusy).To(x => x.IsPaused);
		}

		private IFluentLog Log => log;

		/// <summary>
		/// The setter is private, so only this class changes the busy state.
		/// </summary>
		public bool IsBusy
		{
			get { return isBusy; }
			private set
			{
				// The early return keeps PropertyChanged from firing when the value stays the
				// same.
				if (isBusy == value)
				{
					return;
				}
				isBusy = value;
				RaisePropertyChanged(nameof(IsBusy));
			}
		}

		public bool IsPaused
		{
			get { return isPaused; }
			private set
			{
				if (isPaused == value)
				{
					return;
				}
				isPaused = value;
				RaisePropertyChanged(nameof(IsPaused));
			}
		}

		/// <summary>
		/// Rents a resource latch
		/// </summary>
		public IDisposable Busy() => busyLatch.Rent();

		/// <summary>
		/// Pauses any background operations
		/// </summary>
		public IDisposable Pause() => pauseLatch.Rent();

		private void OnLayoutResumed()
		{
			Log.Info("Resource latch activated");
		}
	}
}
