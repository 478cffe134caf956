/*
 * Scripting view of a single aura: identity, path, load and archive state, and variables. It also
 * offers live observable lists of enabling conditions, overlays, triggers and the actions run on
 * enter, while active and on exit, and it can be run synchronously or asynchronously.
 */
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Triggers;
using TordaLor.Common;

namespace LorraLia.Scripting.Api
{
    public interface IAuraAccessor : 
        IHasId,
        IHasTypedId<string>,
        ICanBeLoaded, 
        IHasLoaded,
        ICanBeArchived,
        IHasTimestamp,
        IHasVariables,
        ICanSetVariables,
        IHasPath
    {
        /// <summary>
        /// Nullable, unlike IsEnabled, so it carries a third state.
        /// </summary>
        bool? IsActive { get; }
        bool IsEnabled { get; }

        IObservableList<IAuraTrigger> EnablingConditions { get; }

        IObservableList<IAuraOverlay> Overlays { get; }
        IObservableList<IAuraTrigger> Triggers { get; }
        IObservableList<IAuraAction> OnEnterActions { get; }
        IObservableList<IAuraAction> WhileActiveActions { get; }
        IObservableList<IAuraAction> OnExitActions { get; }

        void Execute(CancellationToken cancellationToken = default);

        Task ExecuteAsync(CancellationToken cancellationToken = default);
    }
}
