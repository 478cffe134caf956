/*
 * Listen re-exposes Compile unchanged; tuple element names are not part of the type, so the same
 * items read as compilationResult and assembly.
 */
using System;
using System.Reactive.Linq;
using LorraLia.Repl;

namespace LorraLia.Scripting.Services;

public static class ContinuousCompilerExtensions
{
    public static IObservable<(CompileToAssemblyResult compilationResult, System.Reflection.Assembly assembly)> Listen(
        this IContinuousCompiler compiler)
    {
        return compiler.Compile;
    }
}
