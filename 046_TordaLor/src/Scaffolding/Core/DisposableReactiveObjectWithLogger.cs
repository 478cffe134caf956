using TordaLor.Logging;

namespace TordaLor.Scaffolding;

/// <summary>
/// DisposableReactiveObject with its own logger, named after the concrete type.
/// </summary>
public abstract class DisposableReactiveObjectWithLogger : DisposableReactiveObject
{
    protected DisposableReactiveObjectWithLogger()
    {
        Log = GetType().PrepareLogger();
    }

    protected DisposableReactiveObjectWithLogger(IFluentLog log)
    {
        Log = log ?? GetType().PrepareLogger();
    }

    public IFluentLog Log { get; }
}
