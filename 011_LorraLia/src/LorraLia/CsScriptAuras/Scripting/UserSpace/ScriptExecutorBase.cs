/*
 * Gives user scripts access to aura services: looking up auras and models by id or path, building
 * cached trigger and action models, reading and writing the current aura's variables through a
 * string-keyed dictionary surface, sleeping, and waiting on property conditions. Lookups go
 * through SharedContext, and variable access goes through AuraVariables. Model creation resolves
 * factories and serializers from Container. The SharedContext, Container and AuraContext getters
 * throw until their values are assigned, so those values must be set before any lookup or creation
 * runs. A single cancellation source is shared by Sleep and AbortScriptExecution, and a bounded
 * line buffer collects script output.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using LorraLia.CsScriptAuras.Services;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using Newtonsoft.Json;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;
using System.Linq.Expressions;
using DynamicData;
using DynamicData.Kernel;
using JetBrains.Annotations;
using CancellationToken = System.Threading.CancellationToken;

namespace LorraLia.CsScriptAuras.Scripting.UserSpace;

public abstract partial class ScriptExecutorBase : DisposableReactiveObject, IScriptExecutor
{
    /// <summary>
    /// Compares properties by their JSON text, so two separate instances with identical content
    /// count as the same cache key.
    /// </summary>
    private static readonly IEqualityComparer<IAuraProperties> PropertiesComparer = new LambdaEqualityComparer<IAuraProperties>(ArePropertiesEqual);
    
    private IEyeSharedServices sharedContext;
    private IUnityContainer container;
    private IAuraContext auraContext;
    /// <summary>
    /// Shared by every Sleep call through CancellationToken; AbortScriptExecution is the only code
    /// here that cancels it.
    /// </summary>
    private readonly CancellationTokenSource cts = new();
    private readonly ObservableAsPropertyHelper<string> outputHelper;
    private readonly Lazy<IClock> clockLazy;
    private bool isRunning;

    public string Output => outputHelper.Value;
    
    /// <summary>
    /// Both null gives true and exactly one null gives false. Otherwise the serialized strings
    /// decide, so two objects that each serialize to the same text are equal even if they are
    /// different objects.
    /// </summary>
    private static bool ArePropertiesEqual(IAuraProperties first, IAuraProperties second)
    {
        if (first == null && second == null)
        {
            return true;
        }

        if (first == null || second == null)
        {
            return false;
        }

        return JsonConvert.SerializeObject(first) == JsonConvert.SerializeObject(second);
    }
    
    private string GetOutput()
    {
        if (AuraContext == null)
        {
            return "(awaiting)";
        }

        return AuraContext.ToString();
    }
    
    private IClock GetClock()
    {
        return Container.Resolve<IClock>();
    }

    public IEyeSharedServices SharedContext
    {
        // A null backing field makes the getter throw InvalidOperationException instead of
        // returning null.
        get => sharedContext ?? throw new InvalidOperationException(@"Unsupported Operation");
        // RaiseAndSetIfChanged only raises PropertyChanged when the new value differs from the
        // stored one.
        private set => this.RaiseAndSetIfChanged(ref sharedContext, value);
    }

    public IAuraContext AuraContext
    {
        get => auraContext ?? throw new InvalidOperationException(@"Unsupported Operation");
        set => this.RaiseAndSetIfChanged(ref auraContext, value);
    }

    public IUnityContainer Container
    {
        get => container ?? throw new InvalidOperationException(@"Unsupported Operation");
        private set => this.RaiseAndSetIfChanged(ref container, value);
    }

    public bool IsRunning
    {
        get => isRunning;
        protected set => this.RaiseAndSetIfChanged(ref isRunning, value);
    }
    public CancellationToken CancellationToken => cts.Token;
    private IFluentLog Log => log;
    private IFluentLog OutputLog => outputLog;
    private IClock Clock => clockLazy.Value;

    private readonly IFluentLog log;
    private readonly IFluentLog outputLog;
    /// <summary>
    /// Holds at most 100 output lines.
    /// </summary>
    private readonly CircularBuffer<string> outputLogBuffer = new(100);
    /// <summary>
    /// Joins the buffered lines with Environment.NewLine and drops empty ones, so a buffer of "a",
    /// "" and "b" yields "a" and "b" on two lines.
    /// </summary>
    private string GetActualOutput(System.Reactive.EventPattern<System.ComponentModel.PropertyChangedEventArgs> x)
    {
        return outputLogBuffer.Where(line => !string.IsNullOrEmpty(line)).JoinStrings(Environment.NewLine);
    }
    
    /// <summary>
    /// Cancels before logging, so code waiting on CancellationToken sees the cancellation even if
    /// the log write fails.
    /// </summary>
    private void AbortScriptExecution()
    {
        cts.Cancel();
        WriteToLog("Aborted by request");
    }
    
    #region IDictionary

    /// <summary>
    /// Keyed with PropertiesComparer, so any properties object whose JSON matches an earlier one
    /// reuses that earlier model.
    /// </summary>
    private readonly ConcurrentDictionary<IAuraProperties, IAuraObject> variablesCache = new(PropertiesComparer);

    /// <summary>
    /// On a cache miss it resolves the factory, creates the model, adds it to Anchors and stores
    /// it. The cached object is then cast to TModel. If the same properties were first used to
    /// build a different model type, the cast throws InvalidCastException unless the object
    /// implements both types.
    /// </summary>
    private TModel GetAuraModel<TModel>(IAuraProperties auraProperties) where TModel : IAuraObject
    {
        if (!variablesCache.TryGetValue(auraProperties, out var result))
        {
            var aggregates = container.Resolve<IAuraObjectFactory>();
            variablesCache[auraProperties] = result = aggregates.CreateModel<TModel>(auraProperties).AddTo(Anchors);
        }

        return (TModel)result;
    }

    /// <summary>
    /// Projects the current variable items into name/value pairs at the moment enumeration starts.
    /// </summary>
    public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
    {
        return AuraVariables.Variables.Items.Select(x => new KeyValuePair<string, object>(x.Name, x.Value)).GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void Add(KeyValuePair<string, object> item)
    {
        AuraVariables[item.Key] = item.Value;
    }

    public void Clear()
    {
        AuraVariables.Variables.Clear();
    }

    public bool Contains(KeyValuePair<string, object> item)
    {
        // Values are compared with object ==, which is reference equality, so two separately boxed
        // 5 values compare false.
        return ContainsKey(item.Key) && AuraVariables[item.Key] == item.Value;
    }

    public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Removes by key only; the value in the pair is not checked.
    /// </summary>
    public bool Remove(KeyValuePair<string, object> item)
    {
        return Remove(item.Key);
    }

    public int Count => AuraVariables.Variables.Count;

    public bool IsReadOnly { get; }

    public void Add(string key, object value)
    {
        AuraVariables[key] = value;
    }

    public bool ContainsKey(string key)
    {
        return AuraVariables.Variables.Lookup(key).HasValue;
    }

    public bool TryGetValue(string key, out object value)
    {
        // Lookup returns an optional variable: the first Value is the variable and the second is
        // the object stored in it.
        if (AuraVariables.Variables.Lookup(key) is { HasValue: true } x)
        {
            value = x.Value.Value;
            return true;
        }

        value = null;
        return false;
    }

    /// <summary>
    /// The cast is unchecked, so a stored value of another type throws instead of returning false.
    /// For example, an int 5 read as long throws InvalidCastException on unboxing.
    /// </summary>
    public bool TryGetValue<T>(string key, out T value)
    {
        if (!TryGetValue(key, out var rawValue))
        {
            value = default;
            return false;
        }

        value = (T) rawValue;
        return true;
    }

    public object this[string key]
    {
        get => AuraVariables[key];
        set => AuraVariables[key] = value;
    }
    
    public void AddOrUpdate<T>(string key, T value)
    {
        AuraVariables[key] = value;
    }

    /// <summary>
    /// Returns an immutable snapshot, so later variable changes are not reflected and calling Add
    /// on it throws NotSupportedException.
    /// </summary>
    public ICollection<string> Keys => AuraVariables.Variables.Keys.ToImmutableList();

    public ICollection<object> Values => AuraVariables.Variables.KeyValues.Select(x => x.Value).Select(x => x.Value).ToImmutableList();

    #endregion

    /// <summary>
    /// Returns null when the id is unknown; GetAuraById adds the throwing behaviour.
    /// </summary>
    public IAura FindAuraById(string auraId) => SharedContext.AurasById.Lookup(auraId).ValueOrDefault();

    /// <summary>
    /// Resolves the given path relative to the current aura's path.
    /// </summary>
    public IAura FindAuraByPath(string auraPath) => SharedContext.FindAuraByPath(AuraContext.Path, auraPath);

    public IAuraTrigger FindTriggerById(string modelId) => FindModelById<IAuraTrigger>(modelId);
    
    public IAuraAction FindActionById(string modelId) => FindModelById<IAuraAction>(modelId);
    
    public IAuraOverlay FindOverlayById(string modelId) => FindModelById<IAuraOverlay>(modelId);
    
    public IAuraTrigger GetTriggerById(string modelId) => GetModelById<IAuraTrigger>(modelId);
    
    public IAuraAction GetActionById(string modelId) => GetModelById<IAuraAction>(modelId);
    
    public IAuraOverlay GetOverlayById(string modelId) => GetModelById<IAuraOverlay>(modelId);

    /// <summary>
    /// The as cast yields null both when the id is missing and when the model exists but is another
    /// type.
    /// </summary>
    public TAuraModel FindModelById<TAuraModel>(string modelId) where TAuraModel : class, IAuraObject
    {
        return SharedContext.ModelsById.Lookup(modelId).ValueOrDefault() as TAuraModel;
    }

    /// <summary>
    /// Turns either null case from FindModelById into an ArgumentException naming the requested
    /// type and id.
    /// </summary>
    public TAuraModel GetModelById<TAuraModel>(string modelId)where TAuraModel : class, IAuraObject
    {
        var result = FindModelById<TAuraModel>(modelId);
        if (result == null)
        {
            throw new ArgumentException($"Unknown aura model[type: {typeof(TAuraModel)}, id]: {modelId}");
        }

        return result;
    }

    public IAura GetAuraById(string auraId)
    {
        var result = FindAuraById(auraId);
        if (result == null)
        {
            throw new ArgumentException(@"Unknown aura id: " + auraId);
        }

        return result;
    }
    
    public IAura GetAuraByPath(string auraPath)
    {
        var result = FindAuraByPath(auraPath);
        if (result == null)
        {
            throw new ArgumentException(@"Unknown aura path: " + auraPath);
        }

        return result;
    }
    
    /// <summary>
    /// Goes through the properties cache, so repeated calls with content-equal properties return
    /// the same action instance.
    /// </summary>
    public IAuraAction CreateAction(IAuraProperties auraProperties)
    {
        return GetAuraModel<IAuraAction>(auraProperties);
    }

    public IAuraTrigger CreateTrigger(IAuraProperties auraProperties)
    {
        return GetAuraModel<IAuraTrigger>(auraProperties);
    }
    
    /// <summary>
    /// Deserializes with the container's IConfigSerializer and then shares the cache with the
    /// object overload.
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

    /// <summary>
    /// Pops lines until the buffer is empty, then raises PropertyChanged for Output so bound views
    /// refresh.
    /// </summary>
    public void LogClear()
    {
        while (!outputLogBuffer.IsEmpty)
        {
            var line = outputLogBuffer.PopBack();
        }
        RaisePropertyChanged(nameof(ScriptExecutorBase.Output));
    }

    public void Sleep(TimeSpan timeout)
    {
        // Waits on the executor's cancellation token for the given timeout.
        CancellationToken.WaitOrThrow(timeout);
    }

    public void Sleep(int timeoutInMs)
    {
        // Converts milliseconds, so 1500 becomes a 1.5-second wait.
        var timeout = TimeSpan.FromMilliseconds(timeoutInMs);
        Sleep(timeout);
    }

    public void WriteToLog(object objectToDump)
    {
        WriteToLog(objectToDump.DumpToString());
    }

    public static void WaitForValue<TObject, T1>(TObject instance, Expression<Func<TObject, T1>> ex1, Predicate<T1> condition,
        TimeSpan timeout) where TObject : System.ComponentModel.INotifyPropertyChanged
    {
        // Turns a false result from TryWaitForValue into a TimeoutException naming the instance
        // type and timeout.
        if (!instance.TryWaitForValue(ex1, condition, timeout))
        {
            throw new TimeoutException($"Failed to wait for condition for script {instance.GetType()} during timeout {timeout}");
        }
    }

    public IEnumerable<IAuraTrigger> GetTriggersByType(IAuraContext context, string triggerTypeName)
    {
        // Matches on the runtime type's short Name with no namespace, so classes that share a name
        // in different namespaces both match.
        return context.Triggers.Items.Where(x => x.GetType().Name == triggerTypeName);
    }
    
    public IEnumerable<IAuraTrigger> GetTriggersByType(string triggerTypeName)
    {
        return GetTriggersByType(AuraContext, triggerTypeName);
    }
    
    public IEnumerable<IAuraTrigger> GetTriggersByName(IAuraContext context, string triggerName)
    {
        return context.Triggers.Items.Where(x => x.Name == triggerName);
    }

    public IEnumerable<IAuraTrigger> GetTriggersByName(string triggerName)
    {
        return GetTriggersByName(AuraContext, triggerName);
    }

    public IEnumerable<IAuraOverlay> GetOverlayByName(IAuraContext context, string overlayName)
    {
        return context.Overlays.Items.Where(x => x.Name == overlayName);
    }

    public IEnumerable<IAuraAction> GetOnEnterActionsByName(IAuraContext context, string actionName)
    {
        return context.OnEnterActions.Items.Where(x => x.Name == actionName);
    }

    public IEnumerable<IAuraAction> GetOnExitActionsByName(IAuraContext context, string actionName)
    {
        return context.OnExitActions.Items.Where(x => x.Name == actionName);
    }

    public IEnumerable<IAuraAction> GetWhileActiveActionsByName(IAuraContext context, string actionName)
    {
        return context.WhileActiveActions.Items.Where(x => x.Name == actionName);
    }
    
    public IAuraTrigger GetTriggerByType(string triggerTypeName)
    {
        // Takes the first match in collection order. When nothing matches, the exception lists the
        // type names of every trigger in the current aura.
        var result = GetTriggersByType(triggerTypeName).FirstOrDefault();
        if (result == null)
        {
            throw new ApplicationException(
                $"Trigger type name [{triggerTypeName}] not found. " +
                $"Available triggers: {AuraContext.Triggers.Items.Select(x => x.GetType().Name).DumpToString()}");
        }

        return result;
    }

    public static T GetPropertyValue<T>(object model, string propertyName)
    {
        return model.GetPropertyValue<T>(propertyName);
    }
    
    public static void SetPropertyValue<T>(object model, string propertyName, T value)
    {
        model.SetPropertyValue(propertyName, value);
    }

    public void GetOrDefault<T>(string key, out T result, T defaultValue)
    {
        // Uses the generic TryGetValue, so a value stored under another type throws rather than
        // falling back to defaultValue.
        if (!this.TryGetValue(key, out result))
        {
            result = defaultValue;
        }
    }
    
    public void GetOrDefault<T>(string key, out T result)
    {
        // Falls back to default(T), for example 0 for int or null for reference types.
        GetOrDefault(key, out result, default);
    }
    
    public T GetOrDefault<T>(string key, T defaultValue)
    {
        if (!this.TryGetValue(key, out T result))
        {
            return defaultValue;
        }

        return result;
    }
    
    /// <summary>
    /// Binds the wrapper to the current aura's variables under the given key.
    /// </summary>
    public ScriptVariable<T> GetVariable<T>(string key)
    {
        return new ScriptVariable<T>(AuraVariables, key);
    }

    public ScriptVariable<T> GetVariable<T>(IAura aura, string key)
    {
        // Same as the key-only overload, but uses the variable set that GetVariables returns for
        // the given aura.
        return new ScriptVariable<T>(GetVariables(aura), key);
    }
}
