/*
 * Holds a configurable set of links to eye items and exposes a nullable IsActive, a Count and a
 * cyclic-reference flag. Links are added by aura id, folder id or generic item id. Each add
 * returns a list evaluator, which is the handle that Remove accepts. The Allow flags, IsRequired,
 * the default evaluator activity and OperationMode are all settable options.
 */
using DynamicData;
using LorraLia.Shared.Model;
using LorraLia.Shared.Modularity;
using TordaLor.Modularity;

namespace LorraLia.Shared.Services;

public interface IAuraListStateEvaluator : IAuraObject<AuraEvaluatorProperties>
{
    public bool? IsActive { get; }
    public int Count { get; }
    public bool HasCyclicReferences { get; }
    
    public bool AllowMultipleLinks { get; set; }
    public bool AllowDisabled { get; set; }
    public bool AllowSelfLink { get; set; }
    public bool AllowAuras { get; set; }
    public bool AllowBehaviorTrees { get; set; }
    public bool AllowMacro { get; set; }
    public bool AllowLinkingFolders { get; set; }
    public bool IsRequired { get; set; }

    public bool? DefaultEvaluatorIsActive { get; set; }
    public AuraEvaluatorOperationMode OperationMode { get; set; }

    /// <summary>
    /// There are three observable evaluator views: list evaluators, item evaluators and aura
    /// evaluators. Alongside them, four caches index items, auras, folders and behavior trees by
    /// string id.
    /// </summary>
    public IObservableList<IAuraListEvaluator> ListEvaluators { get; }
    public IObservableList<IEyeItemEvaluator> Evaluators { get; }
    public IObservableList<IAuraEvaluator> AuraEvaluators { get; }

    public IObservableCache<IEyeItem, string> ItemsById { get; }
    public IObservableCache<IAura, string> AurasById { get; }
    public IObservableCache<IFolder, string> FoldersById { get; }
    public IObservableCache<IBehaviorTree, string> BehaviorTreesById { get; }

    /// <summary>
    /// Each Add method returns the list evaluator it created, which is the handle Remove expects.
    /// </summary>
    public IAuraListEvaluator AddAuraById(string auraId);
    public IAuraListEvaluator AddFolderById(string folderId);
    public IAuraListEvaluator AddItemById(string itemId);
    public void Remove(IAuraListEvaluator evaluator);
    /// <summary>
    /// Clear drops every link at once, instead of calling Remove for each evaluator.
    /// </summary>
    public void Clear();
}
