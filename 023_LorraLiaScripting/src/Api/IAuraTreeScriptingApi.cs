/*
 * Script API over the aura tree that hands out accessor interfaces rather than model objects: the
 * current aura and folder, observable lists of every folder, aura, behavior tree and macro, and
 * lookups by path.
 */
using DynamicData;
using TordaLor.Scaffolding;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Triggers;

namespace LorraLia.Scripting.Api
{
    public interface IAuraTreeScriptingApi : 
        IScriptingApi
    {
        IAuraAccessor Aura { get; }
        IFolderAccessor Folder { get; }
        
        IObservableList<IFolderAccessor> Folders { get; }
        IObservableList<IAuraAccessor> Auras { get; }
        IObservableList<IBehaviorTreeAccessor> BehaviorTrees { get; }
        IObservableList<IMacroAccessor> Macros { get; }
        
        /// <summary>
        /// Each of these kinds has both a Find and a Get lookup by path. Triggers and actions have
        /// only a generic Get, whose type argument must implement IAuraTrigger or IAuraAction.
        /// </summary>
        IAuraAccessor FindAuraByPath(string path);
        IAuraAccessor GetAuraByPath(string path);
        IFolderAccessor FindFolderByPath(string path);
        IFolderAccessor GetFolderByPath(string path);
        IBehaviorTreeAccessor FindBehaviorTreeByPath(string path);
        IBehaviorTreeAccessor GetBehaviorTreeByPath(string path);
        IMacroAccessor FindMacroByPath(string path);
        IMacroAccessor GetMacroByPath(string path);
        TTrigger GetTriggerByPath<TTrigger>(string path) where TTrigger : IAuraTrigger;
        TAction GetActionByPath<TAction>(string path) where TAction : IAuraAction;
    }
    
}
