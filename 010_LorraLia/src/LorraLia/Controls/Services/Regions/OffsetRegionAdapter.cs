/*
 * Shifts a rectangle by an offset rectangle. In the forward direction it adds X, Y, Width and
 * Height one by one, and in reverse it subtracts them. The instance holds a name, a nullable
 * input, offset and output, and a TwoWay flag, all raising change notifications. The static
 * CalculateOutput and CalculateInput do the math and undo each other.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Controls.Services.Regions;

[DebuggerDisplay("Input={" + nameof(Input) + "}, Output={" + nameof(Output) + "}")]
public sealed class OffsetRegionAdapter : DisposableReactiveObject {
    private string name;
    private Rectangle? input;
    private Rectangle? offset;
    private Rectangle? output;
    private bool twoWay;

    public string Name {
        get => name;
        set => RaiseAndSetIfChanged(ref name, value);
    }

    public Rectangle? Input {
        get => input;
        set => RaiseAndSetIfChanged(ref input, value);
    }

    public Rectangle? Offset {
        get => offset;
        set => RaiseAndSetIfChanged(ref offset, value);
    }

    public Rectangle? Output {
        get => output;
        set => RaiseAndSetIfChanged(ref output, value);
    }

    public bool TwoWay {
        get => twoWay;
        set => RaiseAndSetIfChanged(ref twoWay, value);
    }

    public static Rectangle? CalculateInput(Rectangle? output, Rectangle? offset) {
        // A null argument counts as Rectangle.Empty, so a null offset returns the output
        // unchanged.
        return OffsetRegion(output ?? Rectangle.Empty, offset ?? Rectangle.Empty, isReverse: true);
    }
    
    public static Rectangle? CalculateOutput(Rectangle? input, Rectangle? offset) {
        return OffsetRegion(input ?? Rectangle.Empty, offset ?? Rectangle.Empty, isReverse: false);
    }

    /// <summary>
    /// Forward, input (10,20,100,50) with offset (5,-5,10,0) gives (15,15,110,50). Reverse on that
    /// result gives back (10,20,100,50). The return type is nullable, but the result is never null.
    /// </summary>
    private static Rectangle? OffsetRegion(Rectangle input, Rectangle offset, bool isReverse) {
        return new Rectangle(
            input.X + (isReverse ? -offset.X : offset.X), 
            input.Y + (isReverse ? -offset.Y : offset.Y), 
            input.Width + (isReverse ? -offset.Width : offset.Width), 
            input.Height + (isReverse ? -offset.Height : offset.Height));
    }
}
