/*
 * Base for legacy user scripts. It exposes the aura context, shared services, the Unity container,
 * a log output list and the run's cancellation token, and it also acts as a string-keyed
 * dictionary. Its helpers look up aura models by id or path, create actions and triggers from
 * typed or serialized properties, query child triggers, overlays and actions by name or type,
 * block for sleeps or property conditions, and read variables with fallbacks. Find methods return
 * whatever FindModelById gives back, while Get methods turn a null into KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using LorraLia.DefaultAuras.Scripting;
using LorraLia.Scripting.DependencyInjection;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Services;
using LorraLia.Shared.State;
using LorraLia.Shared.Triggers;
using Newtonsoft.Json.Linq;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Serialization;
using ReactiveUI;
using Unity;

namespace LorraLia.Scripting.UserSpace
{
    public abstract partial class LegacyScriptExecutorBase : DisposableReactiveObject, ILegacyScriptExecutor, IDictionary<string, object>
    {
        /// <summary>
        /// Kept for older scripts; GetAuraByPath still goes through this property rather than
        /// Services.
        /// </summary>
        [Obsolete("Use Services instead")]
        public IEyeSharedServices EyeSharedServices { get; }
        
        public IEyeSharedServices Services { get; }
        
        public IAuraContext AuraContext { get; }
        
        public IEyeAuraModel Aura => AuraContext.Aura;
        
        public IEyeContext Context { get; set; }
        
        public IFolderContext FolderContext { get; }
        
        public IUnityContainer Container { get; }
        
        /// <summary>
        /// Script log lines; WriteToLog appends to it and ClearLog empties it.
        /// </summary>
        public CircularSourceList<string> Output { get; }
        
        public bool IsRunning { get; set; }

        /// <summary>
        /// Token handed to ExecuteInternal by the Execute methods of derived script bases.
        /// </summary>
        public CancellationToken CancellationToken { get; }
        
        public IFluentLog Log { get; }

        public void SetArgs(ScriptExecutorArgs args)
        {
        }
        
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count { get; }
        public bool IsReadOnly { get; }

        public ICollection<string> Keys { get; }
        public ICollection<object> Values { get; }

        public IAura FindAuraById(string auraId)
        {
            return FindModelById<IAura>(auraId);
        }

        public IAura FindAuraByPath(string auraPath)
        {
            return FindModelById<IAura>(auraPath);
        }
        
        public IFolder FindFolderByPath(string folderPath)
        {
            return FindModelById<IFolder>(folderPath);
        }

        public IAuraTrigger FindTriggerById(string modelId)
        {
            return FindModelById<IAuraTrigger>(modelId);
        }

        public IAuraAction FindActionById(string modelId)
        {
            return FindModelById<IAuraAction>(modelId);
        }

        public IAuraOverlay FindOverlayById(string modelId)
        {
            return FindModelById<IAuraOverlay>(modelId);
        }

        public IAuraTrigger GetTriggerById(string modelId)
        {
            return GetModelById<IAuraTrigger>(modelId);
        }

        public IAuraAction GetActionById(string modelId)
        {
            return GetModelById<IAuraAction>(modelId);
        }

        public IAuraOverlay GetOverlayById(string modelId)
        {
            return GetModelById<IAuraOverlay>(modelId);
        }
        
        public TAuraModel GetModelById<TAuraModel>(string modelId)
            where TAuraModel : class, IAuraObject
        {
            var result = FindModelById<TAuraModel>(modelId);
            // A null lookup becomes KeyNotFoundException naming both the requested model type and
            // the id.
            return result ?? throw new KeyNotFoundException($"Could not find {typeof(TAuraModel)} with id {modelId}");
        }
        
        public IAura GetAuraById(string auraId)
        {
            return GetModelById<IAura>(auraId);
        }

        public IAura GetAuraByPath(string auraPath)
        {
            // Unlike the id lookups, this one resolves the path through
            // EyeSharedServices.GetAuraByPath.
            var result = EyeSharedServices.GetAuraByPath(auraPath);
            return result ?? throw new KeyNotFoundException($"Could not find Aura by path {auraPath}");
        }

        public IAuraAction CreateAction(IAuraProperties auraProperties)
        {
            // The properties' TypeId must pass the action-target guard before Services builds the
            // action. A null auraProperties fails here with NullReferenceException.
            Guard.ArgumentIsTarget(nameof(auraProperties.TypeId), auraProperties.TypeId, CommonModelTypes.TargetAction);
            return Services.CreateAction(auraProperties);
        }

        public IAuraTrigger CreateTrigger(IAuraProperties auraProperties)
        {
            Guard.ArgumentIsTarget(nameof(auraProperties.TypeId), auraProperties.TypeId, CommonModelTypes.TargetTrigger);
            return Services.CreateTrigger(auraProperties);
        }
        
        public IAuraAction CreateAction(string auraPropertiesSerialized)
        {
            // Deserializes with AuraSerializer and casts. A payload that is not IAuraProperties
            // throws InvalidCastException before the type guard runs.
            return CreateAction((IAuraProperties)AuraSerializer.DeserializeObject(auraPropertiesSerialized));
        }

        public IAuraTrigger CreateTrigger(string auraPropertiesSerialized)
        {
            return CreateTrigger((IAuraProperties)AuraSerializer.DeserializeObject(auraPropertiesSerialized));
        }

        public void ClearLog()
        {
            Output.Clear();
        }

        public void Sleep(TimeSpan timeout)
        {
            // Thread.Sleep blocks the script's thread and does not observe CancellationToken.
            Thread.Sleep(timeout);
        }
        
        public void Sleep(int timeoutInMs)
        {
            Thread.Sleep(timeoutInMs);
        }

        public void WriteToLog(object objectToDump)
        {
            // The object is dumped to text down to a depth of 5 and then logged like a message.
            var text = ObjectDump.GetDump(objectToDump, 5);
            WriteToLog(text);
        }

        public void WriteToLog(string message)
        {
            // Each line is prefixed with the local time in the current culture's general short
            // format.
            Output.Add($"{DateTime.Now:g}: {message}");
        }

        public static void WaitForValue<TObject, T1>(TObject instance,
            Expression<Func<TObject, T1>> ex1, Predicate<T1> condition, TimeSpan timeout)
            where TObject : INotifyPropertyChanged
        {
            // The extension builds a handle tied to the property expression, condition and
            // timeout; using releases it once waiting ends. WaitOne is given no limit of its own.
            using var willBeFalse = instance.WaitForValue(ex1, condition, timeout);
            if (!willBeFalse.WaitOne())
            {
                // The message names the instance type and the timeout that was passed in.
                throw new VirtualizedTimeoutException($"Failed to wait for condition for script {instance.GetType()} during timeout {timeout}");
            }
        }
        
        public IEnumerable<IAuraTrigger> GetTriggersByType(IAuraContext aura, string triggerTypeName)
        {
            // Matches on the trigger's type id by exact string equality and, unlike the name
            // lookups, includes disabled triggers.
            return aura.ChildTriggers.Items.Where(x => x.Aura.Type.Id == triggerTypeName);
        }

        public IEnumerable<IAuraTrigger> GetTriggersByType(string triggerTypeName)
        {
            return GetTriggersByType(AuraContext, triggerTypeName);
        }

        public IEnumerable<IAuraTrigger> GetTriggersByName(IAuraContext aura, string triggerName)
        {
            // Only enabled triggers whose context name equals the given name are returned.
            return aura.ChildTriggers.Items.Where(x => x.Context.IsEnabled && x.Context.Name == triggerName);
        }
        
        public IEnumerable<IAuraOverlay> GetOverlayByName(IAuraContext aura, string overlayName)
        {
            // Overlays are matched by name only, with no enabled check.
            return aura.ChildOverlays.Items.Where(x => x.Context.Name == overlayName);
        }

        public IEnumerable<IAuraAction> GetOnEnterActionsByName(IAuraContext aura, string actionName)
        {
            // On-enter actions are the aura's ChildActions; only enabled ones with a matching name
            // are returned.
            return aura.ChildActions.Items.Where(x => x.Context.Name == actionName && x.Context.IsEnabled);
        }

        public IEnumerable<IAuraAction> GetOnExitActionsByName(IAuraContext aura, string actionName)
        {
            return aura.ChildOnExitActions.Items.Where(x => x.Context.Name == actionName && x.Context.IsEnabled);
        }
        
        public IEnumerable<IAuraAction> GetWhileActiveActionsByName(IAuraContext aura, string actionName)
        {
            return aura.ChildWhileActiveActions.Items.Where(x => x.Context.Name == actionName && x.Context.IsEnabled);
        }
        
        public IEnumerable<IAuraTrigger> GetTriggersByName(string triggerName)
        {
            return GetTriggersByName(AuraContext, triggerName);
        }

        public IAuraTrigger GetTriggerByType(string triggerTypeName)
        {
            // Returns the first child trigger of that type, enabled or not, and throws when there
            // is none.
            var result = AuraContext.ChildTriggers.Items.FirstOrDefault(x => x.Aura.Type.Id == triggerTypeName);
            return result ?? throw new KeyNotFoundException($"Could not find any child trigger with type {triggerTypeName}");
        }

        [Obsolete]
        public static T GetPropertyValue<T>(object model, string propertyName)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException(nameof(propertyName));
            }

            // The raw value is read by property name. For event types, the stored value must be
            // the matching token, which is wrapped through Construct. For example, T =
            // AuraScriptEvent<int> needs an IAuraScriptEventToken<int>, or the cast throws
            // InvalidCastException.
            var result = model.GetPropertyValue(propertyName);
            if (typeof(T) == typeof(ListeningEvent))
            {
                return (T)(object)ListeningEvent.Construct((IListeningEventToken)result);
            }
            if (typeof(T) == typeof(AuraScriptEvent<int>))
            {
                return (T)(object)AuraScriptEvent<int>.Construct((IAuraScriptEventToken<int>)result);
            }
            if (typeof(T) == typeof(AuraScriptEvent<double>))
            {
                return (T)(object)AuraScriptEvent<double>.Construct((IAuraScriptEventToken<double>)result);
            }
            if (typeof(T) == typeof(AuraScriptEvent<bool>))
            {
                return (T)(object)AuraScriptEvent<bool>.Construct((IAuraScriptEventToken<bool>)result);
            }
            if (typeof(T) == typeof(AuraScriptEvent<string>))
            {
                return (T)(object)AuraScriptEvent<string>.Construct((IAuraScriptEventToken<string>)result);
            }
            
            // Any other T is a direct cast, so a mismatched stored type throws.
            return (T)result;
        }

        [Obsolete]
        public static void SetPropertyValue<T>(object model, string propertyName, T value)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException(nameof(propertyName));
            }
            // A ListeningEvent is stored as its Token, mirroring how GetPropertyValue rebuilds it.
            // AuraScriptEvent values are stored unchanged.
            if (value is ListeningEvent typedValue)
            {
                model.SetPropertyValue(propertyName, typedValue.Token);
                return;
            }
            
            model.SetPropertyValue(propertyName, value);
        }

        public void GetOrDefault<T>(string key, out T result, T defaultValue)
        {
            // GetVariable returns a wrapper whose HasValue tells a missing variable apart from a
            // stored one, so the default is used only when nothing is stored under the key.
            var variable = GetVariable<T>(key);
            if (variable.HasValue)
            {
                result = variable.Value;
            }
            else
            {
                result = defaultValue;
            }
        }
        
        public void GetOrDefault<T>(string key, out T result)
        {
            // With no default given, a missing key yields default(T), such as 0 for int or null
            // for reference types.
            GetOrDefault(key, out result, default(T));
        }

        public T GetOrDefault<T>(string key, T defaultValue)
        {
            GetOrDefault(key, out T result, defaultValue);
            return result;
        }
    }
}
