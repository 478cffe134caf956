/*
 * Contracts for an aura evaluator that exposes a read-only aura list, an editable collection of
 * aura ids, a read-only activity flag and a settable operation mode.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Interop;
using System.Windows.Threading;
using DynamicData;
using DynamicData.Binding;
using log4net;
using TordaLor.Native;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace LorraLia.Shared.Services
{
    public interface IAuraList
    {
        /// <summary>
        /// Callers can observe changes here but cannot add or remove auras through it.
        /// </summary>
        ReadOnlyObservableCollection<IAura> Auras { get; }
        /// <summary>
        /// Unlike Auras, callers can edit this collection directly.
        /// </summary>
        ObservableCollection<string> AuraIds { get; }
    }

    public interface IAuraStateEvaluator : IAuraList, IDisposableReactiveObject
    {
        bool IsActive { get; }

        AuraEvaluatorOperationMode OperationMode { get; set; }
    }
}
