using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Kernel;
using LorraLia.Shared.Model;
using LorraLia.Shared.Modularity;
using ReactiveUI;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Services;

/// <summary>
/// Links auras and folders by id, looked up in the shared services of its Context, and combines their states;
/// ItemsById, AurasById, FoldersById and BehaviorTreesById hold the linked items (its saved ids), not every item:
/// OperationMode All needs every link active, Any at least one; a link whose state is unknown leaves the result
/// unknown unless another link already decides it. Without links IsActive is DefaultEvaluatorIsActive.
/// </summary>
public sealed class AuraListStateEvaluator : AuraObjectBase<AuraEvaluatorProperties>, IAuraListStateEvaluator
{
    private readonly SourceList<IAuraListEvaluator> listEvaluators = new();
    private readonly IObservableCache<IEyeItem, string> allItemsById;
    private readonly IObservableCache<IAura, string> allAurasById;

    public AuraListStateEvaluator()
    {
        listEvaluators.AddTo(Anchors);
        allItemsById = this.WhenAnyValue(x => x.Context)
            .Select(x => x?.EyeSharedServices?.ItemsById?.Connect() ?? Observable.Never<IChangeSet<IEyeItem, string>>())
            .Switch()
            .AsObservableCache()
            .AddTo(Anchors);
        allAurasById = allItemsById.Connect().Filter(x => x is IAura).Transform(x => (IAura) x).AsObservableCache().AddTo(Anchors);
        var isLinked = listEvaluators.Connect().Select(_ => Unit.Default).StartWith(Unit.Default)
            .Select(_ => listEvaluators.Items.Select(x => x.ItemId).ToHashSet())
            .Select(ids => (Func<IEyeItem, bool>) (x => ids.Contains(x.Id)));
        ItemsById = allItemsById.Connect().Filter(isLinked).AsObservableCache().AddTo(Anchors);
        AurasById = ItemsById.Connect().Filter(x => x is IAura).Transform(x => (IAura) x).AsObservableCache().AddTo(Anchors);
        FoldersById = ItemsById.Connect().Filter(x => x is IFolder).Transform(x => (IFolder) x).AsObservableCache().AddTo(Anchors);
        BehaviorTreesById = ItemsById.Connect().Filter(x => x is IBehaviorTree).Transform(x => (IBehaviorTree) x).AsObservableCache().AddTo(Anchors);
        ListEvaluators = listEvaluators.AsObservableList().AddTo(Anchors);
        Evaluators = listEvaluators.Connect().MergeManyChangeSets(x => x.Evaluators.Connect()).AsObservableList().AddTo(Anchors);
        AuraEvaluators = Evaluators.Connect().Filter(x => x is IAuraEvaluator).Transform(x => (IAuraEvaluator) x).AsObservableList().AddTo(Anchors);

        listEvaluators.Connect().AutoRefresh(x => x.IsActive).AutoRefresh(x => x.HasCyclicReferences).Select(_ => Unit.Default)
            .Merge(this.WhenAnyValue(x => x.OperationMode, x => x.DefaultEvaluatorIsActive).Select(_ => Unit.Default))
            .Subscribe(_ => Recalculate())
            .AddTo(Anchors);
    }

    public bool? IsActive { get; private set; }

    public int Count { get; private set; }

    public bool HasCyclicReferences { get; private set; }

    public bool AllowMultipleLinks { get; set; }

    public bool AllowDisabled { get; set; }

    public bool AllowSelfLink { get; set; }

    public bool AllowAuras { get; set; } = true;

    public bool AllowBehaviorTrees { get; set; }

    public bool AllowMacro { get; set; }

    public bool AllowLinkingFolders { get; set; } = true;

    public bool IsRequired { get; set; }

    public bool? DefaultEvaluatorIsActive { get; set; }

    public AuraEvaluatorOperationMode OperationMode { get; set; }

    public IObservableList<IAuraListEvaluator> ListEvaluators { get; }

    public IObservableList<IEyeItemEvaluator> Evaluators { get; }

    public IObservableList<IAuraEvaluator> AuraEvaluators { get; }

    public IObservableCache<IEyeItem, string> ItemsById { get; }

    public IObservableCache<IAura, string> AurasById { get; }

    public IObservableCache<IFolder, string> FoldersById { get; }

    public IObservableCache<IBehaviorTree, string> BehaviorTreesById { get; }

    public IAuraListEvaluator AddAuraById(string auraId) => Add(auraId, () => new AuraLinkEvaluator(this, auraId));

    public IAuraListEvaluator AddFolderById(string folderId) => Add(folderId, () => new FolderLinkEvaluator(this, folderId));

    public IAuraListEvaluator AddItemById(string itemId)
    {
        return allItemsById.Lookup(itemId).ValueOr(() => null) is IFolder ? AddFolderById(itemId) : AddAuraById(itemId);
    }

    public void Remove(IAuraListEvaluator evaluator)
    {
        listEvaluators.Remove(evaluator);
        evaluator.Dispose();
    }

    public void Clear()
    {
        var items = listEvaluators.Items.ToArray();
        listEvaluators.Clear();
        items.ForEach(x => x.Dispose());
    }

    protected override void VisitLoad(AuraEvaluatorProperties source)
    {
        Clear();
        OperationMode = source.OperationMode;
        foreach (var condition in source.Conditions ?? Array.Empty<AuraStateDescriptor>())
        {
            if (!string.IsNullOrEmpty(condition.FolderId))
            {
                ((FolderLinkEvaluator) AddFolderById(condition.FolderId)).Condition = condition.Condition;
            }
            else if (!string.IsNullOrEmpty(condition.AuraId))
            {
                ((AuraLinkEvaluator) AddAuraById(condition.AuraId)).ExpectedIsActive = condition.IsActive;
            }
            else if (!string.IsNullOrEmpty(condition.ItemId))
            {
                AddItemById(condition.ItemId);
            }
        }
    }

    protected override void VisitSave(AuraEvaluatorProperties target)
    {
        target.OperationMode = OperationMode;
        target.Conditions = listEvaluators.Items.Select(x => x.Properties).ToArray();
    }

    private IAuraListEvaluator Add(string itemId, Func<IAuraListEvaluator> factory)
    {
        var existing = AllowMultipleLinks ? null : listEvaluators.Items.FirstOrDefault(x => x.ItemId == itemId);
        if (existing != null)
        {
            return existing;
        }

        var evaluator = factory();
        listEvaluators.Add(evaluator);
        return evaluator;
    }

    private void Recalculate()
    {
        var items = listEvaluators.Items.ToArray();
        Count = items.Length;
        HasCyclicReferences = items.Any(x => x.HasCyclicReferences);
        IsActive = items.Length == 0
            ? DefaultEvaluatorIsActive
            : Combine(items.Select(x => x.IsActive), OperationMode == AuraEvaluatorOperationMode.Any ? AuraEvaluatorConditionType.AnyActive : AuraEvaluatorConditionType.AllActive);
    }

    private static bool? Combine(IEnumerable<bool?> states, AuraEvaluatorConditionType condition)
    {
        var all = states.ToArray();
        return condition switch
        {
            AuraEvaluatorConditionType.AnyActive => all.Any(x => x == true) ? true : all.Any(x => x == null) ? null : false,
            AuraEvaluatorConditionType.AllInactive => all.Any(x => x == true) ? false : all.Any(x => x == null) ? null : true,
            _ => all.Any(x => x == false) ? false : all.Any(x => x == null) ? null : true
        };
    }

    /// <summary>
    /// One linked aura: active when the aura's state equals ExpectedIsActive (or, without one, when the aura is
    /// active); a link to the evaluator's own aura is a cyclic reference.
    /// </summary>
    private sealed class AuraLinkEvaluator : DisposableReactiveObject, IAuraListEvaluatorForAura, IAuraEvaluator
    {
        private readonly SourceList<IEyeItemEvaluator> evaluators = new();

        public AuraLinkEvaluator(AuraListStateEvaluator owner, string auraId)
        {
            AuraId = auraId;
            evaluators.AddTo(Anchors);
            evaluators.Add(this);
            Evaluators = evaluators.AsObservableList().AddTo(Anchors);

            owner.allAurasById.Connect().Select(_ => Unit.Default).StartWith(Unit.Default)
                .Select(_ => owner.allAurasById.Lookup(auraId).ValueOr(() => null))
                .DistinctUntilChanged()
                .Do(x => Aura = x)
                .Select(x => x == null ? Observable.Return<bool?>(null) : x.WhenAnyValue(y => y.IsActive))
                .Switch()
                .CombineLatest(this.WhenAnyValue(x => x.ExpectedIsActive), owner.WhenAnyValue(x => x.Context), (auraIsActive, expected, context) => new { auraIsActive, expected, context })
                .Subscribe(x =>
                {
                    IsCyclicReference = Aura == null ? null : ReferenceEquals(Aura, x.context);
                    IsActive = x.auraIsActive == null ? null : x.expected == null ? x.auraIsActive : x.auraIsActive == x.expected;
                })
                .AddTo(Anchors);
        }

        public string AuraId { get; }

        public string ItemId => AuraId;

        public IAura Aura { get; private set; }

        public IEyeItem Item => Aura;

        public bool? ExpectedIsActive { get; set; }

        public bool? IsActive { get; private set; }

        public bool? IsCyclicReference { get; private set; }

        public IAura[] CyclicReferences => IsCyclicReference == true ? new[] { Aura } : Array.Empty<IAura>();

        public bool HasCyclicReferences => IsCyclicReference == true;

        public AuraStateDescriptor Properties => new() { AuraId = AuraId, IsActive = ExpectedIsActive };

        public IObservableList<IEyeItemEvaluator> Evaluators { get; }
    }

    /// <summary>
    /// One linked folder: an aura evaluator per aura inside it (at any depth), combined by Condition (all
    /// active when not set).
    /// </summary>
    private sealed class FolderLinkEvaluator : DisposableReactiveObject, IAuraListEvaluatorForFolder
    {
        public FolderLinkEvaluator(AuraListStateEvaluator owner, string folderId)
        {
            FolderId = folderId;
            var auraEvaluators = owner.allAurasById.Connect()
                .Filter(x => IsInFolder(x, folderId))
                .Transform(x => new AuraLinkEvaluator(owner, x.Id))
                .DisposeMany()
                .RemoveKey()
                .AsObservableList()
                .AddTo(Anchors);
            Evaluators = auraEvaluators.Connect().Transform(x => (IEyeItemEvaluator) x).AsObservableList().AddTo(Anchors);

            auraEvaluators.Connect().AutoRefresh(x => x.IsActive).AutoRefresh(x => x.IsCyclicReference).Select(_ => Unit.Default).StartWith(Unit.Default)
                .CombineLatest(this.WhenAnyValue(x => x.Condition), (_, condition) => condition)
                .Subscribe(condition =>
                {
                    var items = auraEvaluators.Items.ToArray();
                    Folder = owner.allItemsById.Lookup(folderId).ValueOr(() => null) as IFolder;
                    HasCyclicReferences = items.Any(x => x.HasCyclicReferences);
                    IsActive = Combine(items.Select(x => x.IsActive), condition ?? AuraEvaluatorConditionType.AllActive);
                })
                .AddTo(Anchors);
        }

        public string FolderId { get; }

        public string ItemId => FolderId;

        public IFolder Folder { get; private set; }

        public IEyeItem Item => Folder;

        public AuraEvaluatorConditionType? Condition { get; set; }

        public bool? IsActive { get; private set; }

        public bool HasCyclicReferences { get; private set; }

        public AuraStateDescriptor Properties => new() { FolderId = FolderId, Condition = Condition };

        public IObservableList<IEyeItemEvaluator> Evaluators { get; }

        private static bool IsInFolder(IEyeItem item, string folderId)
        {
            for (var folder = item.ParentFolder; folder != null; folder = folder.ParentFolder)
            {
                if (folder.Id == folderId)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
