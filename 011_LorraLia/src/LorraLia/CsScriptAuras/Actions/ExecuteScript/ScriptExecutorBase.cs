/*
 * Base for script hosts: a subclass supplies the script body, and this class wraps it with a run
 * guard, a view of the current aura's variables as a string-keyed dictionary, and helpers for
 * finding auras and triggers, creating models and logging. The shared context, aura context and
 * container are injected through the Set methods before use, and their getters throw until then.
 * Execute refuses to start while a previous run is flagged, and it writes failures to the log
 * instead of rethrowing. The token it passes is cancelled on disposal. Each Log call pushes into a
 * small ring buffer and raises PropertyChanged for Output, which rebuilds the joined log text.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Shared;
using Newtonsoft.Json;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;

namespace LorraLia.CsScriptAuras.Actions.ExecuteScript
{
    public abstract class ScriptExecutorBase : DisposableReactiveObject, IScriptExecutor
    {
        /// <summary>
        /// Two property objects are equal when their JSON serializations match, so structurally
        /// identical properties reuse one cached model; two nulls are equal, and a single null is
        /// unequal.
        /// </summary>
        private static readonly IEqualityComparer<IAuraProperties> ModelComparer = new LambdaComparer<IAuraProperties>((a, b) =>
        {
            if (a == null && b == null)
            {
                return true;
            }

            if (a == null || b == null)
            {
                return false;
            }

            return JsonConvert.SerializeObject(a) == JsonConvert.SerializeObject(b);
        });

        private ISharedContext sharedContext;

        private IUnityContainer container;

        private IAuraContext auraContext;

        private bool isRunning;

        private readonly CancellationTokenSource cancellationTokenSource = new();

        private readonly ObservableAsPropertyHelper<string> output;

        private readonly bool isReadOnly;

        /// <summary>
        /// Holds at most 15 timestamped lines, and only non-empty entries reach Output.
        /// </summary>
        private readonly CircularBuffer<string> logBuffer = new(15);

        /// <summary>
        /// Cache filled by Register and keyed through ModelComparer, so repeated CreateAction or
        /// CreateTrigger calls with equivalent properties return the same instance.
        /// </summary>
        private readonly ConcurrentDictionary<IAuraProperties, IAuraModel> modelsByProperties = new(ModelComparer);

        public string Output => output.Value;

        public ISharedContext SharedContext
        {
            // Throwing here makes missing wiring fail at first use with a clear message rather
            // than with a null reference deeper in a script.
            get => sharedContext ?? throw new InvalidOperationException("Shared context wasn't set for script");
            private set => RaiseAndSetIfChanged(ref sharedContext, value);
        }

        public IAuraContext AuraContext
        {
            get => auraContext ?? throw new InvalidOperationException("Aura context wasn't set for script");
            set => RaiseAndSetIfChanged(ref auraContext, value);
        }

        public IUnityContainer Container
        {
            get => container ?? throw new InvalidOperationException("Container wasn't set for script");
            private set => RaiseAndSetIfChanged(ref container, value);
        }

        public bool IsRunning
        {
            get => isRunning;
            set => RaiseAndSetIfChanged(ref isRunning, value);
        }

        public CancellationToken CancellationToken => cancellationTokenSource.Token;

        /// <summary>
        /// Exceptions from ExecuteInternal are logged, so the returned task still completes
        /// normally, and the finally block clears IsRunning so a later call can run.
        /// </summary>
        public async Task Execute()
        {
            if (IsRunning)
            {
                throw new InvalidOperationException("Previous instance is still running");
            }

            try
            {
                IsRunning = true;
                await ExecuteInternal(cancellationTokenSource.Token);
            }
            catch (Exception e)
            {
                Log("Error while executing script: " + e.Message);
            }
            finally
            {
                if (IsRunning)
                {
                    IsRunning = false;
                }
            }
        }

        public void SetSharedContext(ISharedContext sharedContext)
        {
            SharedContext = sharedContext;
        }

        public void SetAuraContext(IAuraContext auraContext)
        {
            AuraContext = auraContext;
        }

        public void SetContainer(IUnityContainer container)
        {
            Container = container;
        }

        protected ScriptExecutorBase()
        {
            // Log raises PropertyChanged for Output, and WhenAnyProperty turns that into a rebuild
            // of the joined buffer, which ToProperty then stores as Output's value. Both
            // subscriptions and the dispose hook are added to Anchors, so disposing the executor
            // tears them down and runs HandleDispose.
            output = this.WhenAnyProperty(x => x.Output).Select(InterceptLog).ToProperty(this, x => x.Output).AddTo(Anchors);
            Disposable.Create(HandleDispose).AddTo(Anchors);
        }

        protected abstract Task ExecuteInternal(CancellationToken cancellationToken);

        /// <summary>
        /// The dictionary members all forward to AuraContext, so a script can treat the executor as
        /// IDictionary&lt;string, object&gt; over the aura's variables.
        /// </summary>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return AuraContext.Variables.Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(KeyValuePair<string, object> item)
        {
            AuraContext[item.Key] = item.Value;
        }

        public void Clear()
        {
            AuraContext.Variables.Clear();
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            // Values are compared with object ==, which is reference equality, so two separately
            // boxed 5s do not count as contained.
            return ContainsKey(item.Key) && AuraContext[item.Key] == item.Value;
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            // Takes a snapshot array first, then copies from it.
            AuraContext.Variables.Items.ToArray().CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            return Remove(item.Key);
        }

        public int Count => AuraContext.Variables.Count;

        public bool IsReadOnly => isReadOnly;

        public void Add(string key, object value)
        {
            AuraContext[key] = value;
        }

        public bool ContainsKey(string key)
        {
            return AuraContext.Variables.Lookup(key).HasValue;
        }

        public bool Remove(string key)
        {
            var result = false;
            // The lookup and the removal run inside one Edit batch, and result becomes true only
            // when the key existed.
            AuraContext.Variables.Edit(x =>
            {
                if (!x.Lookup(key).HasValue)
                {
                    return;
                }

                result = true;
                x.Remove(key);
            });

            return result;
        }

        public T GetOrDefault<T>(string key, T defaultValue)
        {
            return TryGetValue<T>(key, out var result) ? result : defaultValue;
        }

        public bool TryGetValue(string key, out object value)
        {
            var lookupResult = AuraContext.Variables.Lookup(key);
            if (lookupResult.HasValue)
            {
                value = lookupResult.Value.Value;
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// A missing key yields default(T) and false. A present value is cast directly, so a stored
        /// int requested as long throws InvalidCastException rather than converting. GetOrDefault
        /// returns its default only for a missing key, and a type mismatch still throws there.
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            if (!TryGetValue(key, out var rawValue))
            {
                value = default(T);
                return false;
            }

            value = (T)rawValue;
            return true;
        }

        public object this[string key]
        {
            get => AuraContext[key];
            set => AuraContext[key] = value;
        }

        public void AddOrUpdate<T>(string key, T value)
        {
            AuraContext[key] = value;
        }

        /// <summary>
        /// Keys and Values return immutable snapshots, so later variable changes do not show up in
        /// them.
        /// </summary>
        public ICollection<string> Keys => AuraContext.Variables.Keys.ToImmutableList();

        /// <summary>
        /// Each cache entry wraps a stored key/value pair, so the first Select takes the pair and
        /// the second takes its value.
        /// </summary>
        public ICollection<object> Values => AuraContext.Variables.KeyValues.Select(x => x.Value).Select(x => x.Value).ToImmutableList();

        public IAuraViewModel FindAuraById(string auraId)
        {
            var lookupResult = SharedContext.AurasById.Lookup(auraId);
            return lookupResult.HasValue == false ? null : lookupResult.Value;
        }

        public IAuraViewModel FindAuraByPath(string auraPath)
        {
            // A linear scan that compares FullPath case-insensitively under the current culture,
            // and the first match wins.
            return SharedContext.AuraList.FirstOrDefault(x => string.Equals(x.FullPath, auraPath, StringComparison.CurrentCultureIgnoreCase));
        }

        public IAuraViewModel GetAuraById(string auraId)
        {
            var result = FindAuraById(auraId);
            if (result == null)
            {
                throw new ArgumentException("Aura with Id " + auraId);
            }

            return result;
        }

        public IAuraViewModel GetAuraByPath(string auraPath)
        {
            var result = FindAuraByPath(auraPath);
            if (result == null)
            {
                throw new ArgumentException("Aura with Path: " + auraPath);
            }

            return result;
        }

        public IAuraAction CreateAction(IAuraProperties auraProperties)
        {
            return Register<IAuraAction>(auraProperties);
        }

        public IAuraTrigger CreateTrigger(IAuraProperties auraProperties)
        {
            return Register<IAuraTrigger>(auraProperties);
        }

        /// <summary>
        /// The string overloads deserialize through the container's IConfigSerializer and then
        /// share the same model cache as the object overloads.
        /// </summary>
        public IAuraAction CreateAction(string auraPropertiesSerialized)
        {
            var auraProperties = Container.Resolve<IConfigSerializer>().Deserialize<IAuraProperties>(auraPropertiesSerialized);
            return CreateAction(auraProperties);
        }

        public IAuraTrigger CreateTrigger(string auraPropertiesSerialized)
        {
            var auraProperties = Container.Resolve<IConfigSerializer>().Deserialize<IAuraProperties>(auraPropertiesSerialized);
            return CreateTrigger(auraProperties);
        }

        public void LogClear()
        {
            // Nothing raises PropertyChanged here, so Output keeps showing the cleared lines until
            // the next Log call.
            while (!logBuffer.IsEmpty)
            {
                logBuffer.PopBack();
            }
        }

        public void Log(object objectToDump)
        {
            Log(objectToDump.Dump());
        }

        /// <summary>
        /// Needs Container set, because the timestamp comes from the resolved IClock.
        /// </summary>
        public void Log(string message)
        {
            var dt = Container.Resolve<IClock>().Now;
            var toLog = $"{dt}: {message}";
            logBuffer.PushBack(toLog);
            RaisePropertyChanged(nameof(Output));
        }

        public static void WaitForValue<TObject, T1>(TObject instance, Expression<Func<TObject, T1>> ex1, Predicate<T1> condition, TimeSpan timeout) where TObject : INotifyPropertyChanged
        {
            instance.WaitForValue(ex1, condition, timeout);
        }

        public IEnumerable<IAuraTrigger> GetTriggersByType(IAuraContext context, string triggerTypeName)
        {
            // Matches only the runtime type's short name, exactly and without its namespace.
            return context.Triggers.Items.Where(x => x.GetType().Name == triggerTypeName);
        }

        public IEnumerable<IAuraTrigger> GetTriggersByType(string triggerTypeName)
        {
            return GetTriggersByType(AuraContext, triggerTypeName);
        }

        public IEnumerable<IAuraTrigger> GetTriggersByName(IAuraContext context, string triggerName)
        {
            return context.Triggers.Items.Where(x => x.TriggerName == triggerName);
        }

        public IEnumerable<IAuraTrigger> GetTriggersByName(string triggerName)
        {
            return GetTriggersByName(AuraContext, triggerName);
        }

        public IAuraTrigger GetTriggerByType(string triggerTypeName)
        {
            var result = GetTriggersByType(triggerTypeName).FirstOrDefault();
            if (result == null)
            {
                // The message lists the type names that are present, so a caller can see which
                // names would match.
                throw new ApplicationException("Failed to find trigger by type " + triggerTypeName + $", available triggers: [{AuraContext.Triggers.Items.Select(x => x.GetType().Name).DumpToString()}]");
            }

            return result;
        }

        /// <summary>
        /// Created models are added to Anchors and disposed with the executor. The final cast
        /// throws if equivalent properties were first registered as the other kind, for example
        /// CreateAction and then CreateTrigger with the same JSON.
        /// </summary>
        private TA Register<TA>(IAuraProperties auraProperties) where TA : IAuraModel
        {
            if (!modelsByProperties.TryGetValue(auraProperties, out var result))
            {
                var auraRepository = container.Resolve<IAuraRepository>();
                result = modelsByProperties[auraProperties] = auraRepository.CreateModel<TA>(auraProperties).AddTo(Anchors);
            }

            return (TA)result;
        }

        /// <summary>
        /// Ignores the event argument, skips null or empty buffer slots and joins the rest with
        /// newlines.
        /// </summary>
        private string InterceptLog(EventPattern<PropertyChangedEventArgs> x)
        {
            return logBuffer.Where(y => !string.IsNullOrEmpty(y)).JoinStrings(Environment.NewLine);
        }

        private void HandleDispose()
        {
            // Cancels first so a running script observes the token, and the log line still lands
            // in the buffer.
            cancellationTokenSource.Cancel();
            Log("Disposing script...");
        }

        public static T GetPropertyValue<T>(object model, string propertyName)
        {
            return model.GetPropertyValue<T>(propertyName);
        }

        public static void SetPropertyValue<T>(object model, string propertyName, T value)
        {
            model.SetPropertyValue(propertyName, value);
        }
    }
}
