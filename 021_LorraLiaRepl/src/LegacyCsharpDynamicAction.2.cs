/*
 * Sealed, obsolete one-argument Action<T> form of the legacy dynamic method, adding a read-only
 * parameter name.
 */
using System;

namespace LorraLia.Repl
{
    [Obsolete("Legacy scripting system, replaced with ReplScript")]
    public sealed class LegacyCsharpDynamicAction<T> : LegacyCsharpDynamicMethod<Action<T>>
    {
        public string ParameterName { get; }
        
    }
}
