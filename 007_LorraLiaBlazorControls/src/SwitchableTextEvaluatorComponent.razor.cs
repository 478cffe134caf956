using System.Reactive.Disposables;
using System.Reactive.Linq;
using AntDesign;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;
using TordaLor.UI;
using TordaLor.UI.Evaluators;

namespace LorraLia.Blazor.Controls;

[BlazorView(DataContextType = typeof(ISwitchableTextEvaluatorViewModel))]
public partial class SwitchableTextEvaluatorComponent : BlazorReactiveComponent<ISwitchableTextEvaluatorViewModel>
{
}
