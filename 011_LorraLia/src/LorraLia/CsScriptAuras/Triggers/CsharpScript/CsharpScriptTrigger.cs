using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Repl;
using LorraLia.Scripting;
using LorraLia.Scripting.Api;
using LorraLia.Scripting.Projects;
using LorraLia.Scripting.Services;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using ReactiveUI;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.CsScriptAuras.Triggers.CsharpScript;

/// <summary>
/// Project-based script trigger (saved as CsharpScriptTriggerProperties).
/// </summary>
internal sealed class CsharpScriptTrigger : CsharpScriptTriggerBase<CsharpScriptTriggerProperties>
{
    public CsharpScriptTrigger(IAuraScriptFactory scriptFactory, IEyeProjectSerializer projectSerializer, IUnityContainer container, IAuraListStateEvaluator linkedAuras)
        : base(scriptFactory, projectSerializer, container, linkedAuras)
    {
    }
}

/// <summary>
/// The same trigger loaded from properties saved in the earlier form (CsharpScriptTriggerPropertiesV2).
/// </summary>
internal sealed class CsharpScriptTriggerV2 : CsharpScriptTriggerBase<CsharpScriptTriggerPropertiesV2>
{
    public CsharpScriptTriggerV2(IAuraScriptFactory scriptFactory, IEyeProjectSerializer projectSerializer, IUnityContainer container, IAuraListStateEvaluator linkedAuras)
        : base(scriptFactory, projectSerializer, container, linkedAuras)
    {
    }
}

/// <summary>
/// Project-based script trigger: every EvaluationPeriod its script runs through the aura script runner and the
/// returned true/false/null becomes the trigger value. A failed or interrupted run leaves the value as it was.
/// The saved project holds the script's source.
/// </summary>
internal abstract class CsharpScriptTriggerBase<TProperties> : LegacyAuraTriggerBase<TProperties>, ICsharpScriptTrigger
    where TProperties : CsharpScriptTriggerPropertiesV2, new()
{
    private readonly AuraScriptRunner<AuraScriptSandbox> scriptRunner;
    private readonly IEyeProjectSerializer projectSerializer;

    protected CsharpScriptTriggerBase(IAuraScriptFactory scriptFactory, IEyeProjectSerializer projectSerializer, IUnityContainer container, IAuraListStateEvaluator linkedAuras)
    {
        this.projectSerializer = projectSerializer;
        Script = scriptFactory.Create<AuraScriptSandbox>().AddTo(Anchors);
        scriptRunner = new AuraScriptRunner<AuraScriptSandbox>(Script, container).AddTo(Anchors);
        // An edit of the script (its source, packages or files) is a change of this object, so its aura is saved.
        RaisePropertiesWhen(Script.WhenAnyProperty(x => x.SourceCode, x => x.PackageReferences, x => x.Projects));
        LinkedAuras = linkedAuras.InheritContext(this).AddTo(Anchors);

        // The script sees the context of the aura that holds the trigger.
        this.WhenAnyValue(x => x.Context).Subscribe(x => scriptRunner.Context = x).AddTo(Anchors);

        // Each evaluation waits a period drawn anew from EvaluationPeriod; a new period restarts the cycle.
        this.WhenAnyValue(x => x.EvaluationPeriod)
            .Select(period => period.Max > TimeSpan.Zero
                ? Observable.Defer(() => Observable.Timer(period.GenerateRandomValue()))
                    .SelectMany(_ => Observable.FromAsync(EvaluateScript))
                    .Repeat()
                : Observable.Never<Unit>())
            .Switch()
            .SubscribeSafe(_ => { }, Log.HandleException)
            .AddTo(Anchors);
    }

    public IAuraScript Script { get; }

    public IAuraScriptRunner ScriptRunner => scriptRunner;

    public IObservable<AuraEvent> LoggingEvents => scriptRunner.LoggingEvents;

    public IAuraListStateEvaluator LinkedAuras { get; }

    [AuraProperty]
    public TimeSpan MaximumExecutionTime { get; set; }

    [AuraProperty]
    public RandomTimeSpan EvaluationPeriod { get; set; } = TimeSpan.FromSeconds(1);

    /// <summary>
    /// Runs the script once; a positive MaximumExecutionTime cancels a run that takes longer.
    /// </summary>
    public async Task<bool?> Execute(CancellationToken cancellationToken)
    {
        using var cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        if (MaximumExecutionTime > TimeSpan.Zero)
        {
            cancellation.CancelAfter(MaximumExecutionTime);
        }

        return await scriptRunner.Run<bool?>(cancellation.Token).ConfigureAwait(false);
    }

    protected override void VisitLoad(TProperties properties)
    {
        base.VisitLoad(properties);
        projectSerializer.LoadProperties(Script, properties.ProjectProperties).Wait();
        LinkedAuras.Properties = properties.ScriptReferences ?? new AuraEvaluatorProperties();
        EvaluationPeriod = properties.EvaluationPeriod;
    }

    protected override void VisitSave(TProperties target)
    {
        base.VisitSave(target);
        target.ProjectProperties = projectSerializer.SaveProperties(Script);
        target.ScriptReferences = LinkedAuras.Properties;
        target.EvaluationPeriod = EvaluationPeriod.Min;
    }

    private async Task EvaluateScript(CancellationToken cancellationToken)
    {
        try
        {
            OnTrigger(await Execute(cancellationToken).ConfigureAwait(false));
        }
        catch (OperationCanceledException)
        {
            Log.Debug("Script execution was interrupted");
        }
        catch (Exception e)
        {
            // The runner has already logged the failure and published it to LoggingEvents.
            Log.Debug($"Script execution failed: {e.Message}");
        }
    }
}
