using TordaLor.Blazor;

namespace LorraLia.Blazor.Controls;

public partial class MainCounterView : BlazorReactiveComponent<MainCounterViewModel>
{
}
