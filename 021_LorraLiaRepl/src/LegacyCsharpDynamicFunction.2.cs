/*
 * Sealed, obsolete Func<T, TResult> form of the legacy dynamic method, adding a read-only name for
 * its single parameter.
 */
using System;

namespace LorraLia.Repl
{
    [Obsolete("Legacy scripting system, replaced with CsharpScriptAction")]
    public sealed class LegacyCsharpDynamicFunction<T, TResult> : LegacyCsharpDynamicMethod<Func<T, TResult>>
    {
        public string ParameterName { get; }
    }
}
