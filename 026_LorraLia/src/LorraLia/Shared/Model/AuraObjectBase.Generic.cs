namespace LorraLia.Shared.Model;

/// <summary>
/// Aura object whose saved form is TProperties: Properties reads a new TProperties filled by
/// VisitSave and loads through VisitLoad.
/// </summary>
public abstract class AuraObjectBase<TProperties> : AuraObjectBase, IAuraObject<TProperties>
    where TProperties : class, IAuraProperties, new()
{
    [AuraProperty]
    public string Name { get; set; }

    public string Description { get; set; }

    [PropertyChanged.DoNotCheckEquality]
    public new TProperties Properties
    {
        get => (TProperties) base.Properties;
        set => base.Properties = value;
    }

    protected virtual void VisitLoad(TProperties source)
    {
    }

    protected virtual void VisitSave(TProperties target)
    {
    }

    protected override void LoadProperties(IAuraProperties source)
    {
        VisitLoad((TProperties) source);
    }

    protected override IAuraProperties SaveProperties()
    {
        var result = new TProperties();
        VisitSave(result);
        return result;
    }
}
