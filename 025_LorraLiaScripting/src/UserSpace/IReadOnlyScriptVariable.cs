/*
 * Untyped variable views: the read-only one exposes a boxed value, a presence flag and a name, and
 * the writable one adds an object setter.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using LorraLia.Shared.Model;
using JetBrains.Annotations;

namespace LorraLia.Scripting.UserSpace
{
    public interface IReadOnlyScriptVariable
    {
        object Value { get; }

        bool HasValue { get; }

        [PublicAPI]
        string Name { get; }
    }

    public interface IScriptVariable : IReadOnlyScriptVariable
    {
        new object Value { get; set; }
    }
}
