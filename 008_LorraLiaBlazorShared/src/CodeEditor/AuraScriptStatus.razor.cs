using System.Reactive.Linq;
using DynamicData.Binding;
using LorraLia.Repl;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Shared.CodeEditor;

public partial class AuraScriptStatus : BlazorReactiveComponent<IAuraScript>
{
}
