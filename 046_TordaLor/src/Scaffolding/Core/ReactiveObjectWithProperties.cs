namespace TordaLor.Scaffolding;

/// <summary>
/// Reactive object configured by a properties object.
/// </summary>
public interface IConfigurableReactiveObject<TProperties> : IDisposableReactiveObject
{
    TProperties Properties { get; set; }
}

/// <summary>
/// Reactive object that keeps its configuration in Properties and notifies when it is replaced.
/// </summary>
public abstract class ReactiveObjectWithProperties<TProperties> : DisposableReactiveObject
{
    private TProperties properties;

    public TProperties Properties
    {
        get => properties;
        set => RaiseAndSetIfChanged(ref properties, value);
    }
}
