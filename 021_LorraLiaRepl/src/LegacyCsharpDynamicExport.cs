/*
 * Two obsolete sealed classes specialize LegacyCsharpDynamicMethod for one-argument delegates, one
 * a function returning TResult and one an action. Each exposes a parameter name that
 * ReflectionStrings derives from a lambda invoking that delegate type with a default argument.
 */
using System;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Scripting;
using TordaLor.Scaffolding;

namespace LorraLia.Repl
{
    [Obsolete("Legacy scripting system, replaced with CsharpScriptAction")]
    public sealed class LegacyCsharpDynamicFunction<T, TResult> : LegacyCsharpDynamicMethod<Func<T, TResult>>
    {
        /// <summary>
        /// Recomputed on every read, since the expression-bodied property caches nothing.
        /// </summary>
        public string ParameterName => ReflectionStrings.GetMemberName<Func<T, TResult>>(x => x(default));

    }
    
    [Obsolete("Legacy scripting system, replaced with ReplScript")]
    public sealed class LegacyCsharpDynamicAction<T> : LegacyCsharpDynamicMethod<Action<T>>
    {
        public string ParameterName => ReflectionStrings.GetMemberName<Action<T>>(x => x(default));

    }
}
