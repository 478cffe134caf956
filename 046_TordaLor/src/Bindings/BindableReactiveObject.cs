using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reflection;
using DynamicData;
using TordaLor.Scaffolding;

namespace TordaLor.Bindings;

/// <summary>
/// Holds the bindings of an object, keyed by target path: a new binding to a path replaces (and
/// disposes) the previous one, and all are disposed with the object.
/// </summary>
public abstract class BindableReactiveObject : DisposableReactiveObjectWithLogger, IBindableReactiveObject
{
    private static long objectCounter;
    private readonly SourceCache<IReactiveBinding, string> bindings = new(x => x.TargetPropertyPath);

    protected BindableReactiveObject()
    {
        ObjectId = Interlocked.Increment(ref objectCounter);
        Disposable.Create(() =>
        {
            var active = bindings.Items.ToArray();
            bindings.Clear();
            foreach (var binding in active)
            {
                binding.Dispose();
            }
            bindings.Dispose();
        }).AddTo(Anchors);
    }

    /// <summary>
    /// Number of this instance among all bindable objects, for logs.
    /// </summary>
    public long ObjectId { get; }

    public IObservableCache<IReactiveBinding, string> Bindings => bindings;

    public IReactiveBinding AddOrUpdateBinding(IValueProvider valueSource, string targetPropertyPath)
    {
        var previous = bindings.Lookup(targetPropertyPath);
        var binding = new ReactiveBinding(this, targetPropertyPath, valueSource);
        bindings.AddOrUpdate(binding);
        if (previous.HasValue)
        {
            previous.Value.Dispose();
        }
        return binding;
    }

    public void RemoveBinding(string targetPropertyPath)
    {
        var existing = bindings.Lookup(targetPropertyPath);
        if (!existing.HasValue)
        {
            return;
        }
        bindings.RemoveKey(targetPropertyPath);
        existing.Value.Dispose();
    }

    /// <summary>
    /// Writes each value of the source into the target property while the source has one. The
    /// source is owned by the binding and disposed with it.
    /// </summary>
    private sealed class ReactiveBinding : IReactiveBinding
    {
        private readonly object owner;
        private readonly CompositeDisposable anchors = new();

        public ReactiveBinding(object owner, string targetPropertyPath, IValueProvider sourceWatcher)
        {
            this.owner = owner;
            TargetPropertyPath = targetPropertyPath;
            SourceWatcher = sourceWatcher;

            PropertyChangedEventHandler handler = (_, args) =>
            {
                if (string.IsNullOrEmpty(args.PropertyName) || args.PropertyName is nameof(IValueProvider.HasValue) or nameof(IValueProvider.Value))
                {
                    Apply();
                }
            };
            sourceWatcher.PropertyChanged += handler;
            anchors.Add(Disposable.Create(() => sourceWatcher.PropertyChanged -= handler));
            if (sourceWatcher is IDisposable disposableSource)
            {
                anchors.Add(disposableSource);
            }
            Apply();
        }

        public string TargetPropertyPath { get; }

        public IValueProvider SourceWatcher { get; }

        public void Dispose()
        {
            anchors.Dispose();
        }

        private void Apply()
        {
            if (anchors.IsDisposed || !SourceWatcher.HasValue)
            {
                return;
            }

            var steps = TargetPropertyPath.Split('.');
            var target = owner;
            for (var i = 0; i < steps.Length - 1 && target != null; i++)
            {
                target = GetProperty(target, steps[i]).GetValue(target);
            }

            if (target == null)
            {
                return;
            }

            var property = GetProperty(target, steps[^1]);
            property.SetValue(target, ConvertTo(SourceWatcher.Value, property.PropertyType));
        }

        private static PropertyInfo GetProperty(object target, string name)
        {
            return target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance)
                   ?? throw new BindingException($"Property {name} is not found in {target.GetType()}");
        }

        private static object ConvertTo(object value, Type targetType)
        {
            if (value == null || targetType.IsInstanceOfType(value))
            {
                return value;
            }

            var underlyingType = Nullable.GetUnderlyingType(targetType) ?? targetType;
            return underlyingType.IsEnum ? Enum.ToObject(underlyingType, value) : Convert.ChangeType(value, underlyingType);
        }
    }
}
