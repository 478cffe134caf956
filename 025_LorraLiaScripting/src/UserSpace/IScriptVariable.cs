/*
 * Typed writable script variable view that adds a settable value alongside the presence flag and
 * name.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using LorraLia.Shared.Model;
using JetBrains.Annotations;

namespace LorraLia.Scripting.UserSpace
{
    public interface IScriptVariable<T> : IReadOnlyScriptVariable<T>
    {
        new T Value { get; set; }
        bool HasValue { get; }
        string Name { get; }
    }
}
