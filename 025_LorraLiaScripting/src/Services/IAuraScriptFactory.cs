/*
 * Creates user scripts with default arguments, with AuraScriptArgs, or with a chosen sandbox type.
 * It keeps two visitor lists, plain and runtime, exposed as immutable snapshots. Each add method
 * hands back an IDisposable.
 */
using System;
using System.Collections.Immutable;
using LorraLia.Repl;
using LorraLia.Repl.Visitors;
using LorraLia.Scripting.Api;
using TordaLor.Prism;

namespace LorraLia.Scripting.Services;

public interface IAuraScriptFactory : IFactory<IAuraScript>, IFactory<IAuraScript, AuraScriptArgs>
{
    IAuraScript Create<TSandbox>() where TSandbox : IAuraScriptSandbox;
    ImmutableArray<IAuraScriptVisitor> Visitors { get; }
    ImmutableArray<IAuraScriptRuntimeVisitor> RuntimeVisitors { get; }
    IDisposable AddVisitors(params IAuraScriptVisitor[] visitors);
    IDisposable AddRuntimeVisitors(params IAuraScriptRuntimeVisitor[] visitors);
    
    IDisposable AddVisitor<T>() where T : IAuraScriptVisitor;
    IDisposable AddRuntimeVisitor<T>() where T : IAuraScriptRuntimeVisitor;
}
