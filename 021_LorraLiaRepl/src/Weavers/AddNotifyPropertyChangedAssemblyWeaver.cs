/*
 * Rewrites a compiled assembly so that its property setters raise change notifications. Apply
 * loads the bytes with dnlib under a shared ModuleContext and looks in each type for a
 * RaiseAndSetIfChanged method declared on the type or on a base type. It replaces the body of
 * every setter that stores to a field with a call to RaiseAndSetIfChanged<TProperty>(ref field,
 * value, name). The amended module is then written back to a byte array. LoggingAssemblyResolver
 * resolves assembly references and, when dnlib's own search fails, falls back to loading the
 * assembly by name into the running process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using dnlib.DotNet;
using dnlib.DotNet.Emit;
using dnlib.DotNet.Writer;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Weavers;

internal sealed class AddNotifyPropertyChangedAssemblyWeaver : IAddNotifyPropertyChangedAssemblyWeaver
{
    private static readonly IFluentLog Log = typeof(AddNotifyPropertyChangedAssemblyWeaver).PrepareLogger();
    /// <summary>
    /// Lazy with default settings creates the single shared instance once, on first use of
    /// Instance, even under concurrent access.
    /// </summary>
    private static readonly Lazy<AddNotifyPropertyChangedAssemblyWeaver> InstanceSupplier = new(() => new AddNotifyPropertyChangedAssemblyWeaver());
        
    internal static AddNotifyPropertyChangedAssemblyWeaver Instance => InstanceSupplier.Value;

    private static readonly string RequiredNpcInterfaceName = typeof(INotifyPropertyChanged).FullName!;
    private static readonly string RaiseNpcMethodName = nameof(DisposableReactiveObject.RaiseAndSetIfChanged);

    /// <summary>
    /// Assigned once by the static constructor and shared by every Apply call.
    /// </summary>
    private static readonly ModuleContext? Context;

    static AddNotifyPropertyChangedAssemblyWeaver()
    {
        var assemblyResolver = new LoggingAssemblyResolver();
        Context = new ModuleContext
        {
            AssemblyResolver = assemblyResolver,
            Resolver = new Resolver(assemblyResolver)
        };
    }

    private static MethodDef FindMethod(Type baseType)
    {
        var loadedModule = ModuleDefMD.Load(baseType.Module, Context);
        var type = loadedModule.GetTypes().First(x => x.FullName == baseType.FullName);
        return type.FindMethodCheckBaseType(RaiseNpcMethodName) ?? throw new ArgumentException($"Failed to find {RaiseNpcMethodName} method in {type.FullName}");
    }

    public async Task<byte[]> Apply(byte[] assemblyBytes)
    {
        using var module = ModuleDefMD.Load(assemblyBytes, new ModuleCreationOptions
        {
            Context = Context,
            TryToLoadPdbFromDisk = false,
            Runtime = CLRRuntimeReaderKind.CLR
        });
        // Bound to this module, so a RaiseAndSetIfChanged defined in another assembly is imported
        // as a reference valid inside it.
        var importer = new Importer(module);
            
        foreach (var type in module.GetTypes())
        {
            var baseType = type.GetBaseType();
            if (baseType != null)
            {
                // The result is discarded; the call resolves the base type's definition through
                // Context so that FindMethodCheckBaseType can walk into base classes from other
                // assemblies.
                baseType.ResolveTypeDef();
            }

            // The method is matched by name only, and types that neither declare nor inherit a
            // method of this name are left untouched.
            var raiseNpcDefinition = type.FindMethodCheckBaseType(RaiseNpcMethodName);
            if (raiseNpcDefinition == null)
            {
                continue;
            }
                
            foreach (var property in type.Properties)
            {
                // Instantiates the generic method with the property type as its one type argument,
                // so a string property gets RaiseAndSetIfChanged<string>.
                var methodSig = new GenericInstMethodSig(property.PropertySig.RetType);
                var methodSpec = new MethodSpecUser(raiseNpcDefinition, methodSig);
                var importedSpec = importer.Import(methodSpec);
                try
                {
                    AmendRaiseAndSetIfChanged(property, importedSpec);
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to weave property {property}, imported method: {importedSpec}", ex);
                    // The exception is rethrown after logging, so one failing property aborts the
                    // whole Apply and no bytes are produced.
                    throw;
                }
            }
        }

        using var resultStream = new MemoryStream();
        var options = new ModuleWriterOptions(module);
        options.MetadataOptions = new MetadataOptions(MetadataFlags.PreserveExtraSignatureData);
        module.Write(resultStream, options);
        var resultBytes = resultStream.ToArray();

        return await Task.FromResult(resultBytes);
    }

    private static void AmendRaiseAndSetIfChanged(PropertyDef property, IMethod raiseAndSetIfChangedMethod)
    {
        // backingField holds the setter method; properties without a setter, or whose setter has
        // no body, are skipped.
        var backingField = property.SetMethod;
        if (backingField?.HasBody != true)
        {
            return;
        }

        var instructions = backingField.Body.Instructions;

        // The first stfld is taken as the backing field. An auto-property setter (ldarg.0,
        // ldarg.1, stfld, ret) matches, while setters that store nothing keep their body.
        var backingFieldInstruction = instructions.FirstOrDefault(x => x.OpCode == OpCodes.Stfld);
        if (backingFieldInstruction == null)
        {
            return;
        }

        // The two ldarg.0 supply the call's receiver and the object for ldflda, leaving this, the
        // field address, value and the property name on the stack. The call's result is popped
        // because a setter returns nothing.
        var newMethodBody = new[]
        {
            //return RaiseAndSetIfChanged(ref backingField, value, propertyName)
            Instruction.Create(OpCodes.Ldarg_0),
            //load this
            Instruction.Create(OpCodes.Ldarg_0),
            //load backing field by reference
            Instruction.Create(OpCodes.Ldflda, backingFieldInstruction.Operand as IField),
            //load value
            Instruction.Create(OpCodes.Ldarg_1),
            //load propertyName
            Instruction.Create(OpCodes.Ldstr, property.Name),
            Instruction.Create(OpCodes.Call, raiseAndSetIfChangedMethod),
            Instruction.Create(OpCodes.Pop),
            //return
            Instruction.Create(OpCodes.Ret)
        };

        // All original instructions are dropped, so any other logic in the setter is lost after
        // weaving.
        instructions.Clear();
        instructions.AddRange(newMethodBody!);
    }
        
    /// <summary>
    /// Wraps dnlib's AssemblyResolver and adds two post-search paths: the entry assembly's folder
    /// and the folder of the assembly that defines IDisposableReactiveObject.
    /// </summary>
    private sealed class LoggingAssemblyResolver : DisposableReactiveObjectWithLogger, IAssemblyResolver
    {
        private readonly AssemblyResolver assemblyResolver;

        public LoggingAssemblyResolver()
        {
            assemblyResolver = new AssemblyResolver();

            var assemblyDirectory = System.Reflection.Assembly.GetEntryAssembly()?.Location;
            if (!string.IsNullOrEmpty(assemblyDirectory))
            {
                assemblyResolver.PostSearchPaths.Add(Path.GetDirectoryName(assemblyDirectory));
            }

            var shared = typeof(IDisposableReactiveObject).Assembly;
            if (!string.IsNullOrEmpty(shared.Location))
            {
                assemblyResolver.PostSearchPaths.Add(Path.GetDirectoryName(shared.Location));
            }
        }

        /// <summary>
        /// Tries dnlib's resolver first. On a miss it loads the assembly into the current process
        /// by full name, converts its module and caches it. It returns null if that fallback also
        /// fails.
        /// </summary>
        public AssemblyDef Resolve(IAssembly assembly, ModuleDef sourceModule)
        {
            Log.Debug($"Attempting to resolve {assembly}, source module def: {sourceModule}");
            var resolved = assemblyResolver.Resolve(assembly, sourceModule);
            if (resolved != null)
            {
                Log.Debug($"Resolved: {resolved}");
                return resolved;
            }
            Log.Warn($"Failed to resolve {assembly}, source module def: {sourceModule}");
            var assemblyName = new System.Reflection.AssemblyName(assembly.FullName);
            var loaded = LoadOrDefault(assemblyName, sourceModule.Context);
            if (loaded != null)
            {
                Log.Debug($"Loaded assembly by name {assemblyName}: {loaded}");
                if (!assemblyResolver.AddToCache(loaded))
                {
                    throw new InvalidOperationException($"Failed to add assembly {loaded} to cache, similar assembly is already loaded ?");
                }
                return loaded;
            }

            return resolved;
        }

        private AssemblyDef LoadOrDefault(System.Reflection.AssemblyName assemblyName, ModuleContext context)
        {
            try
            {
                // Single throws for multi-module assemblies; that exception, like a failed
                // Assembly.Load, is caught and yields null.
                var assembly = ModuleDefMD.Load(System.Reflection.Assembly.Load(assemblyName).Modules.Single(), context);
                return assembly.Assembly;
            }
            catch (Exception ex)
            {
                Log.Warn($"Failed to load assembly by name {assemblyName}", ex);
                return null;
            }
        }
    }
}
