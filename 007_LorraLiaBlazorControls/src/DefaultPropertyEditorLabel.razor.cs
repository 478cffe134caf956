using System.Reactive;
using LorraLia.Shared.Variables;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Controls;

public partial class DefaultPropertyEditorLabel : BlazorReactiveComponent<IDefaultVariableEditor>
{
}
