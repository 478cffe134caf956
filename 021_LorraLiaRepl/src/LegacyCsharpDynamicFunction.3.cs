/*
 * Legacy wrapper that fixes the dynamic-method base to Func<T, TResult>.
 */
using System;

namespace LorraLia.Repl
{
    /// <summary>
    /// The false argument makes any use a compiler warning, not an error.
    /// </summary>
    [Obsolete("Legacy scripting system, replaced with CsharpScriptAction", false)]
    public sealed class LegacyCsharpDynamicFunction<T, TResult> : LegacyCsharpDynamicMethod<Func<T, TResult>>
    {
        public string ParameterName { get; private set; }
    }
}
