using LorraLia.Shared;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Controls;

public partial class AuraIsActiveStateIndicator : BlazorReactiveComponent<IAura>
{
}
