/*
 * Accessor interfaces that scripts use for folders, behavior trees and macros. All three share id,
 * variables and path members. Folders add a settable expansion flag, a depth and enabling
 * conditions, while trees and macros run and report a NodeStatus.
 */
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using TordaLor.Scaffolding;
using LorraLia.BehaviorTree;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Triggers;

namespace LorraLia.Scripting.Api
{
    public interface IFolderAccessor :
        IHasId,
        IHasTypedId<string>,
        IHasTimestamp,
        IHasVariables,
        ICanSetVariables,
        IHasPath
    {
        bool IsExpanded { get; set; }
        int Depth { get; }
        
        IObservableList<IAuraTrigger> EnablingConditions { get; }
    }

    public interface IBehaviorTreeAccessor :
        IHasId,
        IHasTypedId<string>,
        IHasVariables,
        ICanSetVariables,
        IHasPath
    {        
        /// <summary>
        /// A tick can be awaited or run synchronously; both take an optional cancellation token and
        /// return the resulting NodeStatus.
        /// </summary>
        Task<NodeStatus> TickAsync(CancellationToken cancellationToken = default);
        NodeStatus Tick(CancellationToken cancellationToken = default);
        IBehaviorTreeBlackboard Blackboard { get; }
        IBehaviorTreeSession Session { get; }
    }

    public interface IMacroAccessor : 
        IHasId,
        IHasTypedId<string>,
        IHasVariables,
        ICanSetVariables,
        IHasPath
    {
        /// <summary>
        /// Unlike IAuraAccessor.Execute, a macro run returns a NodeStatus.
        /// </summary>
        Task<NodeStatus> ExecuteAsync(CancellationToken cancellationToken = default);
        NodeStatus Execute(CancellationToken cancellationToken = default);
    }
}
