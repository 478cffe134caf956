using System;
using System.Reactive.Linq;
using LorraLia.CsScriptAuras.Scripting;
using ReactiveUI;

namespace LorraLia.CsScriptAuras.Triggers.ExecuteScript
{
    internal sealed partial class ExecuteScriptTrigger
    {
        public ExecuteScriptTrigger(ConditionScript scriptHelper, IAuraListStateEvaluator linkedAuras)
        {
            this.scriptHelper = scriptHelper.AddTo(Anchors);
            this.linkedAuras = linkedAuras.AddTo(Anchors);

            // The script sees the context of the aura that holds the trigger.
            this.WhenAnyValue(x => x.Context).Subscribe(x => scriptHelper.Context = x).AddTo(Anchors);

            // Evaluated once per EvaluationPeriod; a new period restarts the timer.
            this.WhenAnyValue(x => x.EvaluationPeriod)
                .Select(x => x > TimeSpan.Zero ? Observable.Interval(x) : Observable.Never<long>())
                .Switch()
                .SubscribeSafe(EvaluateScriptOnTimer, Log.HandleException)
                .AddTo(Anchors);
        }
    }
}
