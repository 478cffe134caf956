/*
 * Struct handle over one named entry in a variable store. It holds only the store and the name,
 * and every read, write, removal, comparison and hash goes to the store at call time, so copies
 * stay bound to the same entry. Both constructor arguments must be non-null, and a default
 * instance has no store.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using LorraLia.Shared.Model;
using JetBrains.Annotations;
using Newtonsoft.Json;
using TordaLor.Scaffolding;

namespace LorraLia.Scripting.UserSpace
{
    public struct ScriptVariable<T> : IScriptVariable<T>, IScriptVariable
    {
        private readonly IHasVariables variables;
        private readonly string variableName;

        public ScriptVariable(IHasVariables source, string variableName)
        {
            variables = source ?? throw new ArgumentNullException(nameof(source));
            this.variableName = variableName ?? throw new ArgumentNullException(nameof(variableName));
        }

        [MustUseReturnValue]
        public static implicit operator T(ScriptVariable<T> source)
        {
            return source.Value;
        }

        object IReadOnlyScriptVariable.Value => Value;

        /// <summary>
        /// The untyped setter casts to T, so a value of the wrong type throws InvalidCastException,
        /// and null for a value-type T throws NullReferenceException.
        /// </summary>
        object IScriptVariable.Value
        {
            get => Value;
            set => Value = (T) value;
        }

        /// <summary>
        /// Reports true only when the variable is present and its value is not null.
        /// </summary>
        public bool HasValue => TryGetValue(out var current) && current != null;

        public readonly IHasVariables Source => variables;

        public readonly string Name => variableName;

        public T Value
        {
            get => Get();
            set => Set(value);
        }

        public bool TryGetValue(out T value)
        {
            return variables.Variables.TryGetValue(variableName, out value);
        }

        /// <summary>
        /// Polls every 10 seconds, with no value before the first tick, and emits only changes.
        /// Publish and RefCount share one timer among concurrent subscribers. The lambda uses a
        /// copy of the struct because a struct lambda cannot capture this.
        /// </summary>
        public IObservable<T> Listen()
        {
            var self = this;
            return Observable.Interval(TimeSpan.FromSeconds(10))
                .Select(x => self.Get())
                .DistinctUntilChanged().Publish()
                .RefCount();
        }

        /// <summary>
        /// Checks presence through TryGetValue first and reports a missing name as
        /// KeyNotFoundException.
        /// </summary>
        public T GetOrThrow()
        {
            if (!TryGetValue(out var value))
            {
                throw new KeyNotFoundException($"Variable {variableName} is not set");
            }

            return value;
        }

        public T Get()
        {
            return variables.Variables.GetValue<T>(variableName);
        }

        /// <summary>
        /// Returns a copy of this handle, bound to the same store and name, so calls can be
        /// chained.
        /// </summary>
        public ScriptVariable<T> Set(T value)
        {
            variables.Variables.AddOrUpdate(variableName, value);
            return this;
        }

        public bool Remove()
        {
            return variables.Variables.TryRemove(variableName);
        }

        public bool Equals(T other)
        {
            return EqualityComparer<T>.Default.Equals(Get(), other) ||
                   EqualityComparer<T>.Default.Equals(Value, other);
        }

        /// <summary>
        /// Compares the values stored now, so wrappers for different names are equal whenever their
        /// current values match.
        /// </summary>
        public bool Equals(ScriptVariable<T> other)
        {
            return EqualityComparer<T>.Default.Equals(Get(), other.Get()) ||
                   EqualityComparer<T>.Default.Equals(Value, other.Value);
        }

        /// <summary>
        /// The hash follows the current value, so it changes when the stored value does.
        /// </summary>
        public override int GetHashCode()
        {
            return EqualityComparer<T>.Default.GetHashCode(Get());
        }

        public override string ToString()
        {
            return $"{variableName}: {Get()}";
        }

        public override bool Equals(object obj)
        {
            return obj is ScriptVariable<T> other && Equals(other);
        }

        public static bool operator ==(ScriptVariable<T> left, ScriptVariable<T> right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ScriptVariable<T> left, ScriptVariable<T> right)
        {
            return !left.Equals(right);
        }
    }
}
