using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;

namespace LorraLia.CsScriptAuras.Scripting
{
    internal abstract partial class ScriptViewModel<TScriptExecutor>
    {
        private readonly SourceList<IUserScript> scriptReferencesSource = new();

        protected ScriptViewModel()
        {
            compilationLogSource.Connect().Bind(out var compilationLog).Subscribe().AddTo(Anchors);
            CompilationLog = compilationLog;

            // The linked auras that are scripts themselves are compiled in with this one.
            scriptReferencesSource.Connect().Bind(out var scriptReferences).Subscribe().AddTo(Anchors);
            ScriptReferences = scriptReferences;
            this.WhenAnyValue(x => x.LinkedAuras)
                .Select(x => x == null
                    ? Observable.Return<IReadOnlyCollection<IUserScript>>(Array.Empty<IUserScript>())
                    : x.ToObservableChangeSet().Filter(y => y is IUserScript).Transform(y => (IUserScript)y).ToCollection())
                .Switch()
                .Subscribe(x => scriptReferencesSource.EditDiff(x))
                .AddTo(Anchors);

            // Compiles again whenever the code, the context or the references change; a newer
            // compilation replaces one still running.
            Observable.Merge(
                    this.WhenAnyValue(x => x.SourceCode).ToUnit(),
                    this.WhenAnyValue(x => x.Context).ToUnit(),
                    scriptReferencesSource.Connect().ToUnit())
                .Select(_ => Observable.FromAsync(CompileScriptAsync))
                .Switch()
                .Subscribe()
                .AddTo(Anchors);

            // The state the owners check before running is the outcome of the last compilation.
            this.WhenAnyValue(x => x.CompilationState).Subscribe(x => State = x).AddTo(Anchors);
        }
    }
}
