/*
 * Companion to IAuraTreeScriptingApi that exposes the tree's model interfaces directly (IAura,
 * IFolder, IBehaviorTree). Besides lookups by path, it adds lookups by model id for auras,
 * triggers, actions and overlays.
 */
using DynamicData;
using TordaLor.Scaffolding;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Triggers;

namespace LorraLia.Scripting.Api
{
    public interface IAuraTreeUnstableScriptingApi : 
        IScriptingApi
    {
        IAura Aura { get; }
        IFolder Folder { get; }
        
        IObservableList<IFolder> Folders { get; }
        IObservableList<IAura> Auras { get; }
        
        IObservableList<IBehaviorTree> BehaviorTrees { get; }
        
        IAura FindAuraById(string auraId);
        IAuraTrigger FindTriggerById(string modelId);
        IAuraAction FindActionById(string modelId);
        IAuraOverlay FindOverlayById(string modelId);

        /// <summary>
        /// Generic id lookup; TAuraModel must be a reference type implementing IAuraObject.
        /// </summary>
        TAuraModel FindModelById<TAuraModel>(string modelId)
            where TAuraModel : class, IAuraObject;

        /// <summary>
        /// The only path lookup typed to the general IEyeItem rather than a specific kind.
        /// </summary>
        IEyeItem FindItemByPath(string path);
        IAura FindAuraByPath(string path);
        IBehaviorTree FindBehaviorTreeByPath(string path);
        IFolder FindFolderByPath(string path);
    }
}
