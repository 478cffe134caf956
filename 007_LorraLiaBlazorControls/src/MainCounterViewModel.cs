/*
 * View model holding a single integer count for MainCounterView.
 */
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls;

public class MainCounterViewModel : DisposableReactiveObject
{
    public int Count { get; set; }
}
