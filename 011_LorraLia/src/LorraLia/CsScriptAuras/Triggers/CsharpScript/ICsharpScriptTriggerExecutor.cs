using LorraLia.CsScriptAuras.UserSpace;

namespace LorraLia.CsScriptAuras.Triggers.CsharpScript;

/// <summary>
/// Trigger script executor: true or false sets the trigger, null leaves it undecided.
/// </summary>
public interface ICsharpScriptTriggerExecutor : ICsharpScriptExecutor<bool?>
{
}
