using System;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Repl;
using LorraLia.Scripting;
using LorraLia.Scripting.Api;
using LorraLia.Scripting.Projects;
using LorraLia.Scripting.Services;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using ReactiveUI;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.CsScriptAuras.Actions.CsharpScript;

/// <summary>
/// Project-based script action: each execution runs its script once through the aura script runner. The saved
/// project holds the script's source.
/// </summary>
internal sealed class CsharpScriptAction : AuraActionBase<CsharpScriptActionProperties>, ICsharpScriptAction
{
    private readonly AuraScriptRunner<AuraScriptSandbox> scriptRunner;
    private readonly IEyeProjectSerializer projectSerializer;

    public CsharpScriptAction(IAuraScriptFactory scriptFactory, IEyeProjectSerializer projectSerializer, IUnityContainer container, IAuraListStateEvaluator linkedAuras)
    {
        this.projectSerializer = projectSerializer;
        Script = scriptFactory.Create<AuraScriptSandbox>().AddTo(Anchors);
        scriptRunner = new AuraScriptRunner<AuraScriptSandbox>(Script, container).AddTo(Anchors);
        // An edit of the script (its source, packages or files) is a change of this object, so its aura is saved.
        RaisePropertiesWhen(Script.WhenAnyProperty(x => x.SourceCode, x => x.PackageReferences, x => x.Projects));
        LinkedAuras = linkedAuras.AddTo(Anchors);

        // The script sees the context of the aura that holds the action.
        this.WhenAnyValue(x => x.Context).Subscribe(x => scriptRunner.Context = x).AddTo(Anchors);
    }

    public IAuraScript Script { get; }

    public IAuraScriptRunner ScriptRunner => scriptRunner;

    public IObservable<AuraEvent> LoggingEvents => scriptRunner.LoggingEvents;

    public IAuraListStateEvaluator LinkedAuras { get; }

    [AuraProperty]
    public TimeSpan MaximumExecutionTime { get; set; }

    [AuraProperty]
    public bool IgnoreCancellation { get; set; }

    public CsharpScriptActionState ScriptState { get; private set; }

    /// <summary>
    /// With IgnoreCancellation the run is not stopped by Cancel or the caller's token; a positive
    /// MaximumExecutionTime stops it in any case.
    /// </summary>
    protected override async Task ExecuteInternal(CancellationToken cancellationToken)
    {
        using var cancellation = IgnoreCancellation
            ? new CancellationTokenSource()
            : CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        if (MaximumExecutionTime > TimeSpan.Zero)
        {
            cancellation.CancelAfter(MaximumExecutionTime);
        }

        ScriptState = CsharpScriptActionState.Running;
        try
        {
            await scriptRunner.Run<object>(cancellation.Token).ConfigureAwait(false);
        }
        finally
        {
            ScriptState = CsharpScriptActionState.Idle;
        }
    }

    protected override void VisitLoad(CsharpScriptActionProperties properties)
    {
        base.VisitLoad(properties);
        projectSerializer.LoadProperties(Script, properties.ProjectProperties).Wait();
        LinkedAuras.Properties = properties.ScriptReferences ?? new AuraEvaluatorProperties();
        IgnoreCancellation = properties.IgnoreCancellation;
        MaximumExecutionTime = properties.MaximumExecutionTime;
    }

    protected override void VisitSave(CsharpScriptActionProperties target)
    {
        base.VisitSave(target);
        target.ProjectProperties = projectSerializer.SaveProperties(Script);
        target.ScriptReferences = LinkedAuras.Properties;
        target.IgnoreCancellation = IgnoreCancellation;
        target.MaximumExecutionTime = MaximumExecutionTime;
    }
}
