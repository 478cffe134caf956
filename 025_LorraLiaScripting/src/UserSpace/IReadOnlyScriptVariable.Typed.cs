/*
 * Typed read-only view of a script variable that compares with raw values and with ScriptVariable
 * wrappers.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using LorraLia.Shared.Model;

namespace LorraLia.Scripting.UserSpace
{
    public interface IReadOnlyScriptVariable<T> : IEquatable<T>, IEquatable<ScriptVariable<T>>
    {
        T Value { get; }
        bool TryGetValue(out T value);
    }
}
