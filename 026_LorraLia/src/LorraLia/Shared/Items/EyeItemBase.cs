using System.ComponentModel;
using DynamicData;
using System.Reactive.Linq;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using LorraLia.UI.Core.Models;
using LorraLia.UI.Prism.Modularity;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Items;

/// <summary>
/// What auras, folders and behavior trees share: their place in the tree (Path is the FullPath of the parent
/// folder, "/"-separated, empty at the root), the shared services, and the enabling conditions, built from their
/// saved metadata through the entity factory. An item is enabled while its parent folder is and its enabling
/// conditions, when it has any, are active.
/// </summary>
public abstract class EyeItemBase<TProperties> : AuraObjectBase<TProperties>, IEyeItem, IHasVariables, ICanSetName
    where TProperties : EyeItemProperties, new()
{
    private readonly HierarchicalSourceCache<AuraVariable, string> variables = new(x => x.Name);
    private PoeConfigMetadata<IAuraProperties>[] unknownConditions = Array.Empty<PoeConfigMetadata<IAuraProperties>>();

    protected EyeItemBase(IEyeSharedServices sharedServices, IEyeEntityFactory entityFactory)
    {
        EyeSharedServices = sharedServices;
        EntityFactory = entityFactory;
        var enablingConditions = new ComplexAuraTrigger { Context = this }.AddTo(Anchors);
        EnablingConditions = enablingConditions;
        RaisePropertiesWhen(EnablingConditions.PropertiesChanges);

        this.Observe(x => x.ParentFolder)
            .Select(x => x == null ? Observable.Return(true) : x.Observe(y => y.IsEnabled))
            .Switch()
            .CombineLatest(
                enablingConditions.Observe(x => x.IsActive),
                enablingConditions.Observe(x => x.IsReady),
                (parentIsEnabled, isActive, isReady) => parentIsEnabled && (!isReady || isActive == true))
            .Subscribe(x => IsEnabled = x)
            .AddTo(Anchors);
        // Variables the item does not hold are those of its folder.
        variables.AddTo(Anchors);
        this.Observe(x => x.ParentFolder)
            .Subscribe(x => variables.Parent = (x as IHasVariables)?.Variables)
            .AddTo(Anchors);
        this.Observe(x => x.ParentFolder)
            .Select(x => x == null ? Observable.Return(-1) : x.Observe(y => y.Depth))
            .Switch()
            .Subscribe(x => Depth = x + 1)
            .AddTo(Anchors);
        // The name is the last segment of the item's path, so a name that is set empty is reported as an error until
        // a name is set again.
        Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(h => PropertyChanged += h, h => PropertyChanged -= h)
            .Where(x => x.EventArgs.PropertyName == nameof(Name))
            .Subscribe(_ =>
            {
                if (string.IsNullOrWhiteSpace(Name))
                {
                    ErrorProvider.SetError(new ErrorInfo("Name must not be empty", DateTimeOffset.Now));
                }
                else
                {
                    ErrorProvider.ClearErrors();
                }
            })
            .AddTo(Anchors);
    }

    public IEyeSharedServices EyeSharedServices { get; }

    public IFolder ParentFolder { get; set; }

    public bool IsEnabled { get; private set; }

    public int Depth { get; private set; }

    public IComplexAuraTrigger EnablingConditions { get; }

    public string Path { get; set; }

    public string FullPath => string.IsNullOrEmpty(Path) ? Name : $"{Path}/{Name}";

    public bool IsSelected { get; set; }

    public DateTime CreatedAt { get; set; }

    /// <summary>
    /// The item's runtime variables (not saved), read and written by its scripts.
    /// </summary>
    public IHierarchicalSourceCache<AuraVariable, string> Variables => variables;

    public object this[string key]
    {
        get => variables.Lookup(key) is { HasValue: true } variable ? variable.Value.Value : null;
        set => variables.AddOrUpdate(new AuraVariable(key, value, DateTimeOffset.Now));
    }

    protected IEyeEntityFactory EntityFactory { get; }

    protected override void VisitLoad(TProperties source)
    {
        Name = source.Name;
        Path = source.Path ?? string.Empty;
        CreatedAt = source.CreatedAt;
        EnablingConditions.ConditionType = source.EnablingConditions?.TriggersConditionType ?? default;
        unknownConditions = Load(EnablingConditions, source.EnablingConditions?.TriggerProperties);
    }

    protected override void VisitSave(TProperties target)
    {
        target.Name = Name;
        target.Path = Path;
        target.CreatedAt = CreatedAt;
        target.EnablingConditions = EnablingConditions.Count == 0 && unknownConditions.Length == 0
            ? null
            : new AuraTriggerListConfig
            {
                TriggersConditionType = EnablingConditions.ConditionType,
                TriggerProperties = Save(EnablingConditions.Items, unknownConditions)
            };
    }

    /// <summary>
    /// Replaces the children of the list with the entities built from the metadata; returns the metadata of kinds
    /// this program does not know, which are kept as they are and saved again.
    /// </summary>
    protected PoeConfigMetadata<IAuraProperties>[] Load<TModel>(IComplexAuraList<TModel> list, PoeConfigMetadata<IAuraProperties>[] metadata)
        where TModel : IAuraObject
    {
        var unknown = new List<PoeConfigMetadata<IAuraProperties>>();
        var models = new List<TModel>();
        foreach (var item in metadata ?? Array.Empty<PoeConfigMetadata<IAuraProperties>>())
        {
            if (item?.Value == null || !EntityFactory.CanCreateModel(item.Value))
            {
                Log.Warn($"Unknown kind {item?.TypeName} ({item?.AssemblyName}) in {this}, it is kept as it is");
                unknown.Add(item);
                continue;
            }

            var model = EntityFactory.Create<TModel>(null, item);
            model.Context = this;
            models.Add(model);
        }

        list.Edit(x =>
        {
            var previous = x.ToArray();
            x.Clear();
            x.AddRange(models);
            previous.OfType<IDisposable>().ForEach(y => y.Dispose());
        });
        return unknown.ToArray();
    }

    protected PoeConfigMetadata<IAuraProperties>[] Save<TModel>(IEnumerable<TModel> models, IEnumerable<PoeConfigMetadata<IAuraProperties>> unknown)
        where TModel : IAuraObject
    {
        return EntityFactory.ToMetadata(models.Select(x => x.Properties)).Concat(unknown).ToArray();
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.AppendParameter(nameof(Id), Id);
        builder.AppendParameter(nameof(FullPath), FullPath);
    }
}
