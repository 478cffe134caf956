using LorraLia.CsScriptAuras.Scripting;
using ReactiveUI;

namespace LorraLia.CsScriptAuras.Actions.ExecuteScript;

internal sealed partial class ExecuteScriptAction
{
    public ExecuteScriptAction(ActionScript scriptExecutor, IAuraListStateEvaluator linkedAuras)
    {
        this.scriptExecutor = scriptExecutor.AddTo(Anchors);
        this.linkedAuras = linkedAuras.AddTo(Anchors);

        // The script sees the context of the aura that holds the action.
        this.WhenAnyValue(x => x.Context).Subscribe(x => scriptExecutor.Context = x).AddTo(Anchors);
    }
}
