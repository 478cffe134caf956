/*
 * Holds the default references offered to scripts as read-only reactive sets: reference
 * descriptors, scripting API types and extra assemblies. Its methods add imports by type and add
 * assemblies either directly or by type.
 */
using System;
using System.Reflection;
using LorraLia.Repl;
using TordaLor.Scaffolding;
using JetBrains.Annotations;

namespace LorraLia.Scripting.Services;

public interface IDefaultReferencesProvider
{
    IReadOnlyReactiveSet<ReferenceDescriptor> References { get; }
    IReadOnlyReactiveSet<Type> ScriptingApiTypes { get; }
    IReadOnlyReactiveSet<Assembly> AdditionalAssemblyReferences { get; }
    void AddImport(params Type[] types);
    void AddAdditionalAssembly(Assembly assembly);
    void AddAdditionalAssembly(params Type[] types);
}
