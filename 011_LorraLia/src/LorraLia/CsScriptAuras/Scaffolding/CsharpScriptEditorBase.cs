using System.Reactive.Linq;
using LorraLia.Repl;
using LorraLia.Scripting.Editor.Services;
using LorraLia.Scripting.Projects;
using LorraLia.Shared.ViewModels;
using ReactiveUI;

namespace LorraLia.CsScriptAuras.Scaffolding;

/// <summary>
/// Editor of a project-based script trigger, action or overlay (the Source): besides the Source's own members, the
/// script's package references, the synchronizer of the script with a folder on disk and the latest events of the
/// script's runs.
/// </summary>
public abstract class CsharpScriptEditorBase<T> : AuraPropertiesEditorBase<T>
    where T : IHasAuraScriptProject, IDisposableReactiveObject
{
    private const int MaxEvents = 100;

    private readonly SourceList<AuraEvent> events = new();

    protected CsharpScriptEditorBase(AuraScriptSynchronizer synchronizer)
    {
        Synchronizer = synchronizer.AddTo(Anchors);
        events.AddTo(Anchors);

        this.WhenAnyValue(x => x.Source)
            .Do(x =>
            {
                Synchronizer.Script = x?.Script;
                events.Clear();
            })
            .Select(x => x?.LoggingEvents ?? Observable.Empty<AuraEvent>())
            .Switch()
            .Subscribe(x => events.Edit(list =>
            {
                list.Add(x);
                if (list.Count > MaxEvents)
                {
                    list.RemoveAt(0);
                }
            }))
            .AddTo(Anchors);
    }

    public AuraScriptSynchronizer Synchronizer { get; }

    public IObservableList<AuraEvent> Events => events;

    /// <summary>
    /// Adds a NuGet package reference to the script, given as "Id Version" (or "Id/Version", or the Id alone).
    /// </summary>
    public void AddPackage(string reference)
    {
        var parts = (reference ?? string.Empty).Split(new[] { ' ', '/' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (parts.Length == 0 || Source == null)
        {
            return;
        }

        Source.Script.AddPackageReferences(parts.Length > 1 ? new CsharpPackageReference(parts[0], parts[1]) : new CsharpPackageReference(parts[0]));
    }
}
