/*
 * Holds a settable pair of reactive input and output rectangles that raise change notifications
 * when replaced. It meets IBidirectionalRegionAdapter by exposing a settable Input.
 */
using System.Diagnostics;
using TordaLor.Scaffolding;

namespace LorraLia.Controls.Services.Regions;

[DebuggerDisplay("Input={" + nameof(Input) + "}, Output={" + nameof(Output) + "}")]
public sealed class SynchronizeRegionAdapter : DisposableReactiveObject, IBidirectionalRegionAdapter
{
    private ReactiveRectangle inputReactive;
    private ReactiveRectangle outputReactive;

    public ReactiveRectangle Input
    {
        get => inputReactive;
        // Only replacing the whole ReactiveRectangle raises a notification here. Changes inside
        // the instance do not pass through this setter.
        set => RaiseAndSetIfChanged(ref inputReactive, value);
    }

    public ReactiveRectangle Output
    {
        get => outputReactive;
        set => RaiseAndSetIfChanged(ref outputReactive, value);
    }
}
