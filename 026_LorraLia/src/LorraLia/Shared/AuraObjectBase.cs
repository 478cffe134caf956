/*
 * Base for model objects that turn their own property changes into a throttled change stream and
 * convert themselves to and from a properties snapshot. Change names come from three places:
 * public properties marked with AuraPropertyAttribute, changes to the binding list, and sources
 * registered through RaisePropertiesWhen. These are merged, dropped while a load is in progress,
 * sampled once per second and pushed into propertiesChanges. The Properties getter builds a
 * snapshot through SaveProperties plus the persisted bindings. The setter applies a snapshot
 * through LoadProperties and reconciles bindings; both run under the same per-instance lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading;
using App.Metrics;
using App.Metrics.Timer;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Shared.Bindings;
using LorraLia.Shared.Model;
using TordaLor.Bindings;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace LorraLia.Shared
{
    public abstract partial class AuraObjectBase : BindableReactiveObject, IAuraObject
    {
        /// <summary>
        /// Sample window: at most one change name is forwarded per second, the latest in that
        /// window, so five edits within one second give a single emission carrying the last
        /// property name.
        /// </summary>
        private static readonly TimeSpan AutosavePeriod = TimeSpan.FromMilliseconds(1000);

        /// <summary>
        /// Metric timers wrapped around the Properties getter and setter respectively.
        /// </summary>
        private static readonly TimerOptions AuraModelSavePropertiesPerf = new TimerOptions
        {
            Name = "Save Properties",
        };
        private static readonly TimerOptions AuraModelLoadPropertiesPerf = new TimerOptions
        {
            Name = "Load Properties",
        };

        /// <summary>
        /// Keyed by runtime type, so the reflection scan runs once per subclass rather than once
        /// per instance.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, HashSet<PropertyInfo>> AuraPropertiesCache = new();
        /// <summary>
        /// Shared by all instances and incremented atomically on each save and load, only to label
        /// log lines.
        /// </summary>
        private static ulong AuraModelId;
        /// <summary>
        /// Held by both the getter and the setter of Properties, so a save never observes a
        /// half-applied load on this instance.
        /// </summary>
        private readonly NamedLock loadingLock;
        /// <summary>
        /// Receives change names from RaisePropertiesWhen; it is merged into the same autosave
        /// pipeline as the reflected properties.
        /// </summary>
        private readonly Subject<string> propertyChangedWhenNotLoading = new();
        private long autosaveEventCounter;
        private long autosaveExecutionCounter;
        
        /// <summary>
        /// True only inside the Properties setter; it suppresses change events raised by the
        /// assignments LoadProperties makes.
        /// </summary>
        private bool isLoadingProperties;
        private bool isSavingProperties;
        private IEyeContext context;
        private readonly IFluentLog log;
        private string id;
        /// <summary>
        /// Both counters are incremented only after a load or save completes without throwing, and
        /// appear only in log prefixes.
        /// </summary>
        private int propertiesLoadCounter = 0;
        private int propertiesSaveCounter = 0;

        /// <summary>
        /// The errors this object reports (see TordaLor.Modularity.ICanSetErrors).
        /// </summary>
        public TordaLor.Modularity.ICanSetErrors ErrorProvider { get; }
        
        /// <summary>
        /// Runs before the subclass constructor, but GetType() already returns the subclass, so the
        /// reflected property set matches the concrete type.
        /// </summary>
        protected AuraObjectBase()
        {
            ErrorProvider = new TordaLor.Modularity.ErrorProvider().AddTo(Anchors);
            loadingLock = new NamedLock("Aura Model Loading Lock " + ObjectId);
            // The suffixes are lambdas, so an Id adopted later by the first load still shows up in
            // subsequent log lines.
            log = base.Log
                .WithSuffix(() => Id != null ? $"Aura {Id}" : string.Empty)
                .WithSuffix(() => $"Model {ObjectId}");
            Log.Debug(() => "Created");
            InitializeAllPropertiesSource()
                .Merge(propertyChangedWhenNotLoading)
                .Select(x =>
                {
                    // Numbers every incoming change so a log entry can be matched with the same
                    // change after sampling.
                    var eventId = Interlocked.Increment(ref autosaveEventCounter);
                    if (log.IsDebugEnabled)
                    {
                        log.Debug($"Property change #{eventId} received, is loading: {isLoadingProperties}, is saving: {isSavingProperties}, property: {x}");
                    }
                    return new { PropertyName = x, Id = eventId };
                })
                .Where(x =>
                {
                    // Changes raised while loading come from applying the snapshot itself and must
                    // not cause an autosave.
                    if (isLoadingProperties)
                    {
                        if (log.IsDebugEnabled) 
                            log.Debug(() => $"Property changed while loading {x.PropertyName} [{x.Id}]");
                        return false;
                    }
                    return true;
                })
                .Sample(AutosavePeriod)
                .Subscribe(x =>
                {
                    // Checked again because a load may have started between the Where filter and
                    // the end of the sample window.
                    if (isLoadingProperties)
                    {
                        if (log.IsDebugEnabled) 
                            log.Debug(() => $"Propety Changed {x.PropertyName} [{x.Id}]");
                        return;
                    }
                    propertiesChanges.OnNext(x.PropertyName);
                })
                .AddTo(Anchors);
            // Logs when Anchors is disposed, which also ends the autosave subscription.
            Disposable.Create(
                    () =>
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug(() => "Disposing");
                        }
                    })
                .AddTo(Anchors);
        }

        // Loading must run even when the given properties equal the current ones by their record equality (which
        // may leave out the Id), so the woven setter gets no equality check.
        [PropertyChanged.DoNotCheckEquality]
        public IAuraProperties Properties
        {
            get
            {
                // The getter takes the lock as well, so reading Properties waits for any load in
                // progress.
                using var persistLock = loadingLock.Enter();
                try
                {
                    isSavingProperties = true;
                    using var perfTimer = Log.Metrics.Measure.Timer.Time(AuraModelSavePropertiesPerf);
                    var log = this.log.WithPrefix($"Executing Save #{Interlocked.Increment(ref AuraModelId)}").WithPrefix( $"CNTR #{propertiesSaveCounter}");
                    log.Debug(() => "Save properties job started");

                    var saveProperties = SaveProperties();
                    // The Id is stamped after SaveProperties, so subclasses do not need to set it
                    // and cannot override it.
                    saveProperties.Id = Id;
                    // Only bindings whose source watcher is an AuraModelPropertyWatcher are
                    // persisted; other bindings are left out of the snapshot.
                    var aliveBindings = Bindings.Items.Where(x => x.SourceWatcher is AuraModelPropertyWatcher);
                    saveProperties.Bindings = aliveBindings
                        .Select(x => x.SourceWatcher as AuraModelPropertyWatcher)
                        .Where(x => x != null)
                        .Select(x => x.Properties)
                        .ToArray();
                    log.Debug(() => "Save properties job finished");
                    propertiesSaveCounter++;
                    return saveProperties;
                }
                finally
                {
                    // Reset in finally so an exception from SaveProperties does not leave the flag
                    // set.
                    isSavingProperties = false;
                }
            }
            set
            {
                using var persistLock = loadingLock.Enter();
                try
                {
                    isLoadingProperties = true;
                    
                    int executionId;
                    using (var perfTimer = Log.Metrics.Measure.Timer.Time(AuraModelLoadPropertiesPerf))
                    {
                        executionId = propertiesLoadCounter;
                        var log = this.log.WithPrefix($"Executing Load #{Interlocked.Increment(ref AuraModelId)}").WithPrefix($"CNTR #{executionId}");
                        log.Debug(() => "Loading properties");

                        // The first load adopts the snapshot's Id, even if that Id is null. Later
                        // loads accept a null or empty Id and keep the current one; a different
                        // non-empty Id throws before anything is applied. For example, with Id
                        // "a", a snapshot with Id "b" throws.
                        if (Id == null)
                        {
                            id = value.Id;
                        }
                        else if (!string.IsNullOrEmpty(value.Id) && !Equals(Id, value.Id))
                        {
                            throw new InvalidOperationException($"Cannot load properties into {this}, assigned Id {Id} doesn't match properties {value.Id}");
                        }
                        // Runs with isLoadingProperties set, so property changes made here are
                        // filtered out of the autosave stream.
                        LoadProperties(value);

                        var currentSetupBindings = Bindings.Items.Where(x => x.SourceWatcher is AuraModelPropertyWatcher).Select(x => x.SourceWatcher).OfType<AuraModelPropertyWatcher>().ToArray();
                        var newSetupBindingArray = value.Bindings ?? Array.Empty<AuraBindingProperties>();
                        if (currentSetupBindings.Any() || newSetupBindingArray.Any())
                        {
                            log.Debug(() => $"Bindings count: {Bindings.Count}{(currentSetupBindings.Length != Bindings.Count ? $", tracked: {currentSetupBindings.Length}" : string.Empty)}, new: {newSetupBindingArray.Length}");
                        
                            // Except compares descriptors by equality, so with current {A, B} and
                            // new {B, C}, A is removed, C is added and B is left untouched. A
                            // descriptor that changed counts as both outdated and new.
                            var outdatedBindings = currentSetupBindings.Select(x=> x.Properties).Except(newSetupBindingArray).ToArray();
                            foreach (var binding in outdatedBindings)
                            {
                                log.Debug(() => $"Removing binding for property {binding.TargetPropertyPath}");
                                // Removal is keyed by target path, and all removals run before any
                                // additions.
                                RemoveBinding(binding.TargetPropertyPath);
                                log.Debug(() => $"Removed binding for property {binding.TargetPropertyPath}");
                            }

                            var newBindings = newSetupBindingArray.Except(currentSetupBindings.Select(x=> x.Properties)).ToArray();
                            foreach (var bindingGroup in newBindings)
                            {
                                log.Debug(() => $"Adding binding for property {bindingGroup.TargetPropertyPath}");
                                AddBinding(bindingGroup);
                                log.Debug(() => $"Added binding for property {bindingGroup.TargetPropertyPath}");
                            }

                            log.Debug(() => $"Bindings updated, count: {Bindings.Count}");
                        }
                        
                        log.Debug(() => "Save properties job finished");
                        propertiesLoadCounter++;
                    }
                } finally
                {
                    // Reset in finally so a failed load, such as an Id mismatch, does not leave
                    // autosave suppressed.
                    isLoadingProperties = false;
                }
            }
        }
        public bool IsLoadingProperties => isLoadingProperties;

        public bool IsSavingProperties => isSavingProperties;

        public IEyeContext Context
        {
            get => context;
            set
            {
                // Raises PropertyChanged only when the value actually changes.
                if (Equals(context, value))
                {
                    return;
                }
                context = value;
                RaisePropertyChanged(nameof(Context));
            }
        }

        protected IFluentLog Log => log;
        public string Id => id;

        private int PropertiesLoadCounter => propertiesLoadCounter;

        private int PropertiesSaveCounter => propertiesSaveCounter;

        /// <summary>
        /// Triggers on count changes only; edits that keep the count the same do not trigger.
        /// </summary>
        protected void RaisePropertiesWhen<T>(IObservableList<T> collection) => RaisePropertiesWhen(collection.CountChanged);
        protected void RaisePropertiesWhen<T, TKey>(ISourceCache<T, TKey> collection) => RaisePropertiesWhen(collection.CountChanged);

        /// <summary>
        /// Both membership changes and any property change on an item trigger the object's own
        /// Properties change.
        /// </summary>
        protected void RaisePropertiesWhen<T>(ObservableCollection<T> collection) where T: INotifyPropertyChanged
        {
            var changes = collection.ToObservableChangeSet();
            RaisePropertiesWhen(changes);
            RaisePropertiesWhen(changes.MergeMany(x => x.WhenAnyProperty()));
        }

        /// <summary>
        /// Every emission is reported under the name Properties, whatever the source value.
        /// </summary>
        protected void RaisePropertiesWhen<T>(IObservable<T> source) => RaisePropertiesWhen(source.Select(x=> nameof(Properties)));

        protected void RaisePropertiesWhen(IObservable<string> source) => RaisePropertiesWhen(source, Anchors);

        /// <summary>
        /// The subscription lives as long as the given anchors. Its names still pass through the
        /// loading filter and the one-second sampling.
        /// </summary>
        protected void RaisePropertiesWhen(IObservable<string> source, CompositeDisposable anchors)
        {
            source
                .Subscribe(propertyChangedWhenNotLoading.OnNext)
                .AddTo(anchors);
        }
        
        protected void RaisePropertiesWhen<T>(params IObservable<T>[] sources) => RaisePropertiesWhen(sources.Merge());

        /// <summary>
        /// Makes this object report a change whenever the Properties of any of the nested objects
        /// changes.
        /// </summary>
        protected void RaisePropertiesWhen<T>(params IAuraObject<T>[] sources) where T: class, IAuraProperties
        
        {
            var propertyChangedObservables = sources
                .Select(x=> x
                    .WhenAnyProperty(x => x.Properties))
                .ToArray();
            RaisePropertiesWhen(propertyChangedObservables);
        }
        
        private IObservable<string> InitializeAllPropertiesSource()
        {
            // The set is built once per type and shared by all instances of that type.
            var properties = AuraPropertiesCache.GetOrAdd(GetType(), x => new(GetAuraProperties()));
            var sources = new List<IObservable<string>>();
            
            // When the type has no marked properties, only binding changes feed the stream.
            if (properties.Any())
            {
                var propertyNames = new HashSet<string>(properties.Select(x=> x.Name));
                this.WhenAnyProperty()
                    .Where(x => propertyNames.Contains(x.EventArgs.PropertyName))
                    .Select(x => x.EventArgs.PropertyName)
                    .AddTo(sources);
            }

            // Each binding change set becomes one descriptive string; only its arrival matters for
            // autosave.
            Bindings.Connect()
                .Select(x => "Bindings changed: " + x.Select(y => new
                {
                    y.Reason,
                    y.Key,
                    y.Current,
                    y.Previous,
                }.ToString()).JoinStrings(", "))
                .AddTo(sources);

            return sources.Merge();
        }

        private IEnumerable<PropertyInfo> GetAuraProperties()
        {
            // Only public instance properties carrying AuraPropertyAttribute count; inherited ones
            // are included because GetProperties returns them.
            return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(prop => prop.GetCustomAttribute<AuraPropertyAttribute>() != null)
                .ToArray();
        }
        
        public IReactiveBinding AddBinding(AuraBindingProperties bindingProperties)
        {
            // The watcher ties the descriptor to this object; the target path is passed so the
            // binding is registered under that path.
            var watcher = new AuraModelPropertyWatcher(bindingProperties, this);
            return AddOrUpdateBinding(watcher, bindingProperties.TargetPropertyPath);
        }

        /// <summary>
        /// LoadProperties applies a snapshot to this object, and SaveProperties builds a new
        /// snapshot. Id and Bindings are filled in by the Properties accessors, not by these
        /// methods.
        /// </summary>
        protected abstract void LoadProperties(IAuraProperties source);
        protected abstract IAuraProperties SaveProperties();
    }
}
