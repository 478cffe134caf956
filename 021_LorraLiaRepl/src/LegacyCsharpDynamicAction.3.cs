/*
 * Legacy wrapper that fixes the dynamic-method base to Action<T>.
 */
using System;

namespace LorraLia.Repl
{
    [Obsolete("Legacy scripting system, replaced with ReplScript", false)]
    public sealed class LegacyCsharpDynamicAction<T> : LegacyCsharpDynamicMethod<Action<T>>
    {
        /// <summary>
        /// Only this class can set it.
        /// </summary>
        public string ParameterName { get; private set; }
    }
}
