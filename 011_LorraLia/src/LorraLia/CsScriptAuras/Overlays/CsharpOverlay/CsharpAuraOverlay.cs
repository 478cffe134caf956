using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Controls.Overlay.Models;
using LorraLia.Repl;
using LorraLia.Scripting;
using LorraLia.Scripting.Api;
using LorraLia.Scripting.Services;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using ReactiveUI;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.CsScriptAuras.Overlays.CsharpOverlay;

/// <summary>
/// Script overlay: the saved project holds its script, which runs through the aura script runner each time its
/// aura turns active and is cancelled when the aura turns inactive; a failed run is published to LoggingEvents.
/// </summary>
internal sealed class CsharpAuraOverlay : AuraOverlayBase<CsharpAuraOverlayProperties>, ICsharpAuraOverlay
{
    private readonly AuraScriptRunner<AuraScriptSandbox> scriptRunner;
    private readonly IEyeProjectSerializer projectSerializer;
    private bool enableBrowserHotkeys;

    public CsharpAuraOverlay(IAuraScriptFactory scriptFactory, IEyeProjectSerializer projectSerializer, IUnityContainer container, IAuraListStateEvaluator linkedAuras)
    {
        this.projectSerializer = projectSerializer;
        Script = scriptFactory.Create<AuraScriptSandbox>().AddTo(Anchors);
        scriptRunner = new AuraScriptRunner<AuraScriptSandbox>(Script, container).AddTo(Anchors);
        // An edit of the script (its source, packages or files) is a change of this object, so its aura is saved.
        RaisePropertiesWhen(Script.WhenAnyProperty(x => x.SourceCode, x => x.PackageReferences, x => x.Projects));
        LinkedAuras = linkedAuras.AddTo(Anchors);

        this.WhenAnyValue(x => x.Context)
            .Do(x => scriptRunner.Context = x)
            .Select(x => x is IAuraContext aura ? aura.WhenAnyValue(y => y.IsActive) : Observable.Return<bool?>(null))
            .Switch()
            .Select(x => x == true ? Observable.FromAsync(RunScript) : Observable.Empty<Unit>())
            .Switch()
            .SubscribeSafe(_ => { }, Log.HandleException)
            .AddTo(Anchors);
    }

    public IAuraScript Script { get; }

    public IAuraScriptRunner ScriptRunner => scriptRunner;

    public IObservable<AuraEvent> LoggingEvents => scriptRunner.LoggingEvents;

    public IAuraListStateEvaluator LinkedAuras { get; }

    [AuraProperty]
    public bool EnableBrowserHotkeys
    {
        get => enableBrowserHotkeys;
        set => RaiseAndSetIfChanged(ref enableBrowserHotkeys, value);
    }

    protected override void VisitLoad(CsharpAuraOverlayProperties source)
    {
        base.VisitLoad(source);
        projectSerializer.LoadProperties(Script, source.ProjectProperties).Wait();
        LinkedAuras.Properties = source.ScriptReferences ?? new AuraEvaluatorProperties();
        EnableBrowserHotkeys = source.EnableBrowserHotkeys;
    }

    protected override void VisitSave(CsharpAuraOverlayProperties target)
    {
        base.VisitSave(target);
        target.ProjectProperties = projectSerializer.SaveProperties(Script);
        target.ScriptReferences = LinkedAuras.Properties;
        target.EnableBrowserHotkeys = EnableBrowserHotkeys;
    }

    private async Task RunScript(CancellationToken cancellationToken)
    {
        try
        {
            await scriptRunner.Run<object>(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            // The runner has already logged the failure and published it to LoggingEvents.
            Log.Debug($"Overlay script failed: {e.Message}");
        }
    }
}
