/*
 * Rewrites a compiled assembly in memory so that property setters assign through a
 * RaiseAndSetIfChanged method. Apply loads the bytes with dnlib and visits every type that has
 * such a method on itself or a base type. In each of those types, it replaces the setter bodies
 * with a call that passes the backing field by reference, the new value and the property name. It
 * then writes the module back to bytes. All loading shares one static module context whose
 * resolver logs each lookup and falls back to loading assemblies through the runtime.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DynamicData;
using dnlib.DotNet;
using dnlib.DotNet.Emit;
using dnlib.DotNet.Writer;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.Web.Repl.Weavers;

internal sealed class AddNotifyPropertyChangedAssemblyWeaver : DisposableReactiveObjectWithLogger, IAddNotifyPropertyChangedAssemblyWeaver, IReplAssemblyWeaver
{
    private static readonly string RequiredNpcInterfaceName = typeof(INotifyPropertyChanged).FullName!;
    private static readonly string RaiseNpcMethodName = nameof(DisposableReactiveObject.RaiseAndSetIfChanged);
    /// <summary>
    /// Shared by every load in this class, so assemblies resolved once stay in its resolver for
    /// later Apply calls.
    /// </summary>
    private static readonly ModuleContext Context;

    static AddNotifyPropertyChangedAssemblyWeaver()
    {
        var assemblyResolver = new LoggingAssemblyResolver();
        Context = new ModuleContext
        {
            AssemblyResolver = assemblyResolver,
            Resolver = new Resolver(assemblyResolver),
        };
    }

    /// <summary>
    /// Reads the module holding baseType from the running process and locates the type by full
    /// name, where First throws if it is absent. It then searches that type and its bases for the
    /// method by name, throwing ArgumentException if none is found.
    /// </summary>
    private static MethodDef FindMethod(Type baseType)
    {
        var module = ModuleDefMD.Load(baseType.Module, Context);
        var baseTypeDef = module.GetTypes().First(x => x.FullName == baseType.FullName);

        var methodGeneric = baseTypeDef.FindMethodCheckBaseType(RaiseNpcMethodName);
            
        if (methodGeneric == null)
        {
            throw new ArgumentException($"Failed to find {RaiseNpcMethodName} method in {baseTypeDef.FullName}");
        }

        return methodGeneric;
    }

    public async Task<byte[]> Apply(byte[] assemblyBytes)
    {
        // Loads only from the given bytes; no PDB is read from disk.
        var module = ModuleDefMD.Load(assemblyBytes, new ModuleCreationOptions
        {
            Context = Context,
            TryToLoadPdbFromDisk = false,
            Runtime = CLRRuntimeReaderKind.CLR,
        });

        // The importer turns the generic method instantiation into a reference valid inside this
        // module, which it must be before it can serve as a call operand.
        var importer = new Importer(module);

        foreach (var type in module.GetTypes())
        {
            var baseTypeDef = type.GetBaseType()?.ResolveTypeDef();

            // Matched by name only, on the type or any base type; types without it are left
            // untouched.
            var methodGeneric = type.FindMethodCheckBaseType(RaiseNpcMethodName);
            if (methodGeneric == null)
            {
                continue;
            }

            foreach (var property in type.Properties)
            {
                // Instantiates the method with the property type, e.g. an int property calls
                // RaiseAndSetIfChanged<int>.
                var genericSignature = new GenericInstMethodSig(property.PropertySig.RetType);
                var spec = new MethodSpecUser(methodGeneric, genericSignature);
                var importedMethod = importer.Import(spec);
                    
                try
                {
                    AmendRaiseAndSetIfChanged(property, importedMethod);
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to weave property {property}, imported method: {importedMethod}", e);
                    // Rethrowing means one failing property aborts the whole Apply and no bytes
                    // are returned.
                    throw;
                }
            }
        }

        var options = new ModuleWriterOptions(module)
        {
            MetadataOptions = new MetadataOptions(MetadataFlags.AlwaysCreateGuidHeap),
        };

        using var stream = new MemoryStream();
        module.Write(stream, options);
        var output = stream.ToArray();
        return output;
    }
        
    /// <summary>
    /// Setters without a body or without any stfld keep their code. Otherwise the first stfld's
    /// field is taken as the backing field and the whole body is replaced, dropping anything else
    /// the setter did. For example, ldarg.0, ldarg.1, stfld &lt;X&gt;k__BackingField, ret becomes
    /// this.RaiseAndSetIfChanged(ref &lt;X&gt;k__BackingField, value, "X") with the result
    /// discarded.
    /// </summary>
    private static void AmendRaiseAndSetIfChanged(PropertyDef property, IMethod raiseAndSetIfChangedMethod)
    {
        var setter = property.SetMethod;
        if (setter == null || !setter.HasBody)
        {
            return;
        }

        var body = setter.Body;
        var instructions = body.Instructions;
        var storeInstruction = instructions.FirstOrDefault(x => x.OpCode == OpCodes.Stfld);
        if (storeInstruction == null)
        {
            return;
        }

        // The first ldarg.0 is the call target, and the second with ldflda pushes the field
        // address as the by-ref argument. The result is popped so the stack is empty at ret.
        var newInstructions = new[]
        {
            Instruction.Create(OpCodes.Ldarg_0),
            Instruction.Create(OpCodes.Ldarg_0),
            Instruction.Create(OpCodes.Ldflda, (IField)storeInstruction.Operand),
            Instruction.Create(OpCodes.Ldarg_1),
            Instruction.Create(OpCodes.Ldstr, property.Name),
            Instruction.Create(OpCodes.Call, raiseAndSetIfChangedMethod),
            Instruction.Create(OpCodes.Pop),
            Instruction.Create(OpCodes.Ret),
        };
                
        instructions.Clear();
        instructions.AddRange(newInstructions);

    }

    /// <summary>
    /// Wraps dnlib's default resolver, logging each lookup; when a lookup fails, it loads the
    /// assembly into the running process and reads its metadata from there.
    /// </summary>
    private sealed class LoggingAssemblyResolver : DisposableReactiveObjectWithLogger, IAssemblyResolver
    {
        private readonly AssemblyResolver assemblyResolver;

        public LoggingAssemblyResolver()
        {
            assemblyResolver = new AssemblyResolver();

            // Location is empty for assemblies without a file on disk, so only real directories
            // are added; post search paths are consulted after the resolver's default locations.
            var entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly != null && !string.IsNullOrEmpty(entryAssembly.Location))
            {
                assemblyResolver.PostSearchPaths.Add(Path.GetDirectoryName(entryAssembly.Location));    
            }
            
            var replSharedAssembly = typeof(IDisposableReactiveObject).Assembly;
            if (!string.IsNullOrEmpty(replSharedAssembly.Location))
            {
                assemblyResolver.PostSearchPaths.Add(Path.GetDirectoryName(replSharedAssembly.Location));    
            }
        }

        public AssemblyDef? Resolve(IAssembly assembly, ModuleDef? sourceModule)
        {
            Log.Debug($"Attempting to resolve {assembly}, source module def: {sourceModule}");

            var resolvedAssembly = assemblyResolver.Resolve(assembly, sourceModule);
            if (resolvedAssembly != default)
            {
                Log.Debug($"Resolved: {resolvedAssembly}");
            }
            else
            {
                Log.Warn($"Failed to resolve {assembly}, source module def: {sourceModule}");
                var assemblyName = new AssemblyName(assembly.FullName);
                var loadedAssembly = LoadOrDefault(assemblyName, sourceModule?.Context);
                if (loadedAssembly != default)
                {
                    Log.Debug($"Loaded assembly by name {assemblyName}: {loadedAssembly}");
                    // Throws when AddToCache returns false, so a runtime-loaded assembly is
                    // returned only once it is in the resolver's cache.
                    if (!assemblyResolver.AddToCache(loadedAssembly))
                    {
                        throw new InvalidOperationException($"Failed to add assembly {loadedAssembly} to cache, similar assembly is already loaded ?");
                    }
                    return loadedAssembly;
                }
            }
            return resolvedAssembly;
        }
            
        private AssemblyDef? LoadOrDefault(AssemblyName assemblyName, ModuleContext? context)
        {
            try
            {
                var assemblyBinary = Assembly.Load(assemblyName);
                // Single throws for multi-module assemblies; that and any load error end in the
                // catch with a null result.
                var assemblyManifestModule = ModuleDefMD.Load(assemblyBinary.Modules.Single(), context);
                return assemblyManifestModule.Assembly;
            }
            catch (Exception e)
            {
                Log.Warn($"Failed to load assembly by name {assemblyName}", e);
                return default;
            }
        }
    }
}
