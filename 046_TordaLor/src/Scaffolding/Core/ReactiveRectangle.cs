namespace TordaLor.Scaffolding;

/// <summary>
/// A rectangle whose coordinates notify their changes.
/// </summary>
public sealed class ReactiveRectangle : DisposableReactiveObject
{
    private int x;
    private int y;
    private int width;
    private int height;

    public int X
    {
        get => x;
        set => RaiseAndSetIfChanged(ref x, value);
    }

    public int Y
    {
        get => y;
        set => RaiseAndSetIfChanged(ref y, value);
    }

    public int Width
    {
        get => width;
        set => RaiseAndSetIfChanged(ref width, value);
    }

    public int Height
    {
        get => height;
        set => RaiseAndSetIfChanged(ref height, value);
    }
}
