using System.Reactive;
using LorraLia.CsScriptAuras.UserSpace;

namespace LorraLia.CsScriptAuras.Actions.CsharpScript;

/// <summary>
/// Action script executor: runs for its effect, the result is Unit.
/// </summary>
public interface ICsharpScriptActionExecutor : ICsharpScriptExecutor<Unit>
{
}
