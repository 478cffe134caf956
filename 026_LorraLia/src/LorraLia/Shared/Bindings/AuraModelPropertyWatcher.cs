/*
 * Resolves a model object by id within the owner's context, watches a property path on it, and
 * exposes the watched value, a combined error and readable source names. When the owner's context
 * changes, the id is looked up again and the result becomes ResolvedSource. ResolvedSource is then
 * handed to the path watcher. The static Binder copies the watcher's HasValue and Value, merges
 * its error with the resolution error, and derives the name and path strings from ResolvedSource.
 * Every subscription, the binder attachment and the watcher itself are disposed through Anchors.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Triggers;
using TordaLor.Bindings;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PropertyBinder;
using ReactiveUI;

namespace LorraLia.Shared.Bindings;

public sealed class AuraModelPropertyWatcher : DisposableReactiveObject, IAuraModelValueProvider
{
    /// <summary>
    /// Binding rules are declared once per type in the static constructor and shared by all
    /// instances; each instance activates them through Binder.Attach.
    /// </summary>
    private static readonly Binder<AuraModelPropertyWatcher> Binder = new Binder<AuraModelPropertyWatcher>();
    
    static AuraModelPropertyWatcher()
    {
        Binder.Bind(x => x.PropertyWatcher.HasValue).To(x => x.HasValue);
        Binder.Bind(x => x.PropertyWatcher.Value).To(x => x.Value);
        // Nulls are filtered first, so when neither error is set an empty array reaches
        // ToExceptionOrDefault.
        Binder.Bind(x => new [] {x.ResolutionError, x.PropertyWatcher.Error}.Where(y => y != null).ToArray().ToExceptionOrDefault()).To(x => x.Error);

        // Branches are tested in order, so a source implementing several of these interfaces takes
        // the name from the first match. For example, a source that is both IAuraTrigger and IAura
        // uses the IAuraTrigger name. An unresolved id "42" yields "Unresolved: 42".
        Binder.BindIf(x => x.ResolvedSource is IAuraTrigger, x => ((IAuraTrigger) x.ResolvedSource).Name)
            .ElseIf(x => x.ResolvedSource is IAuraAction, x => ((IAuraAction) x.ResolvedSource).Name)
            .ElseIf(x => x.ResolvedSource is IAuraOverlay, x => ((IAuraOverlay) x.ResolvedSource).Name)
            .ElseIf(x => x.ResolvedSource is IAura, x => ((IAura) x.ResolvedSource).Name)
            .Else(x => x.ResolvedSource == null ? string.Format("Unresolved: {0}", x.Properties.SourceId) : x.ResolvedSource.ToString())
            .To(x => x.ResolvedSourceName);
        
        // A null FullPath counts as empty, so a context named "Ctx" with no FullPath gives just
        // "Ctx"; without a source or context the result is null.
        Binder.BindIf(x =>  x.ResolvedSource != null && x.ResolvedSource.Context != null, x => Path.Combine(x.ResolvedSource.Context.FullPath ?? string.Empty, x.ResolvedSource.Context.Name))
            .Else(x => null)
            .To(x => x.ResolvedSourceContextPath);
        // Chains off the derived context path, so it updates whenever either that path or the name
        // changes; context path "Root/Ctx" plus name "Trig" gives "Root/Ctx/Trig" with the
        // platform's separator.
        Binder.Bind(x => Path.Combine(x.ResolvedSourceContextPath ?? string.Empty, x.ResolvedSourceName)).To(x => x.ResolvedSourcePath);
    }

    private string resolvedSourceContextPath;
    private string resolvedSourcePath;
    private string resolvedSourceName;
    private IAuraObject resolvedSource;
    private bool hasValue;
    private object value;
    private Exception error;
    private Exception resolutionError;

    public AuraModelPropertyWatcher(AuraBindingProperties properties, IAuraObject owner)
    {
        Owner = owner;
        Properties = properties;
        Log = typeof(AuraModelPropertyWatcher).PrepareLogger().WithSuffix(string.Format("AVP {0}", properties.SourceId));
        PropertyWatcher = new PropertyPathWatcher { PropertyPath = properties.SourcePropertyPath };
        
        // Ties the watcher's lifetime to Anchors, so disposing this object also releases the
        // watcher.
        Disposable.Create(() => PropertyWatcher.Dispose())
            .AddTo(Anchors);

        // Re-resolves whenever the owner's context changes; Switch drops the lookup for the
        // previous context so a stale model from an old context can never overwrite the current
        // source. An item of the tree has no context, it is its own. With no context the source becomes null, which
        // also sets a resolution error.
        owner.WhenAnyValue(x => x.Context)
            .Select(context => context ?? owner as IEyeContext)
            .Select(context => context != null ? context.EyeSharedServices.ModelsById.WatchCurrentValue(properties.SourceId) : Observable.Return<IAuraObject>(null))
            .Switch()
            .Subscribe(source =>
            {
                ResolvedSource = source;
                // The error is set after ResolvedSource, so a null lookup result reports a failed
                // resolution and any later non-null result clears the error.
                ResolutionError = ResolvedSource == null ? new BindingException(string.Concat("Failed to resolve source by Id ", properties.SourceId)) : null;
            })
            .AddTo(Anchors);

        // WhenAnyValue also emits the current value on subscribe, so the watcher receives the
        // source even if it was already resolved.
        this.WhenAnyValue(x => x.ResolvedSource)
            .Subscribe(x => PropertyWatcher.Source = x)
            .AddTo(Anchors);
        
        // Attaching after the subscriptions lets the rules read a source that may already be
        // resolved; the returned handle detaches them on dispose.
        Binder.Attach(this).AddTo(Anchors);
    }

    private IFluentLog Log { get; }
    private IAuraObject Owner { get; }

    public AuraBindingProperties Properties { get; }

    public string ResolvedSourceContextPath
    {
        get => resolvedSourceContextPath;
        private set
        {
            // Ordinal comparison suppresses redundant notifications, so the chained binding for
            // ResolvedSourcePath only re-evaluates on a real change.
            if (string.Equals(resolvedSourceContextPath, value, StringComparison.Ordinal))
            {
                return;
            }
            resolvedSourceContextPath = value;
            RaisePropertyChanged(nameof(ResolvedSourceContextPath));
        }
    }

    public string ResolvedSourcePath
    {
        get => resolvedSourcePath;
        private set
        {
            if (string.Equals(resolvedSourcePath, value, StringComparison.Ordinal))
            {
                return;
            }
            resolvedSourcePath = value;
            RaisePropertyChanged(nameof(ResolvedSourcePath));
        }
    }

    public string ResolvedSourceName
    {
        get => resolvedSourceName;
        private set
        {
            if (string.Equals(resolvedSourceName, value, StringComparison.Ordinal))
            {
                return;
            }
            resolvedSourceName = value;
            RaisePropertyChanged(nameof(ResolvedSourceName));
        }
    }

    public IAuraObject ResolvedSource
    {
        get => resolvedSource;
        private set
        {
            // Object.Equals defers to the model's own equality, so an equal replacement raises no
            // change and is not re-sent to the watcher.
            if (Equals(resolvedSource, value))
            {
                return;
            }
            resolvedSource = value;
            RaisePropertyChanged(nameof(ResolvedSource));
        }
    }

    private IValueWatcher PropertyWatcher { get; }

    public bool HasValue
    {
        get => hasValue;
        private set
        {
            if (hasValue == value)
            {
                return;
            }
            hasValue = value;
            RaisePropertyChanged(nameof(HasValue));
        }
    }

    public object Value
    {
        get => value;
        private set
        {
            // Object.Equals compares boxed value types by value, so re-reading 5 after 5 raises no
            // notification.
            if (Equals(this.value, value))
            {
                return;
            }
            this.value = value;
            RaisePropertyChanged(nameof(Value));
        }
    }

    public Exception Error
    {
        get => error;
        private set
        {
            if (Equals(error, value))
            {
                return;
            }
            error = value;
            RaisePropertyChanged(nameof(Error));
        }
    }
    
    /// <summary>
    /// Private, but it still raises change notifications because the Error binding rule observes
    /// it.
    /// </summary>
    private Exception ResolutionError
    {
        get => resolutionError;
        set
        {
            if (Equals(resolutionError, value))
            {
                return;
            }
            resolutionError = value;
            RaisePropertyChanged(nameof(ResolutionError));
        }
    }

    public override string ToString()
    {
        // Example output: "AVP Foo.Bar, id: 42, hasValue: False" before resolution, and "AVP
        // Foo.Bar, src: X, value: 3" once a value exists.
        return $"AVP {Properties.SourcePropertyPath}, {(PropertyWatcher.Source == null ? "id: " + Properties.SourceId : $"src: {PropertyWatcher.Source}")}, {(HasValue ? $"value: {Value}" : $"hasValue: {HasValue}")}";
    }
}
