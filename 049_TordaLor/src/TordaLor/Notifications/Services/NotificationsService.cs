/*
 * Holds the notification sessions currently on display in a source list and publishes them
 * read-only through Items. It also keeps a factory that maps a session to its view model. CloseAll
 * clears the whole source list in one call.
 */
using System.Collections.ObjectModel;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Notifications.ViewModels;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.UI;
using Unity;

namespace TordaLor.Notifications.Services;

internal sealed class NotificationsService : DisposableReactiveObject, INotificationsService
{
    private static readonly IFluentLog Log = typeof(NotificationsService).PrepareLogger();

    private readonly ISourceList<NotificationSession> displayedItems;
    private readonly IFactory<NotificationSession, INotificationViewModel> factory;
    
    public ReadOnlyObservableCollection<NotificationSession> Items { get; }

    public void CloseAll()
    {
        // Clear empties the list in one operation, so it raises a single change set rather than
        // one removal per session.
        displayedItems.Clear();
    }
}
