using System.Reflection;
using System.Runtime.Loader;

namespace LorraLia.Repl.Scaffolding;

public partial class ScriptingAssemblyLoadContext
{
    /// <summary>
    /// Named context for one compiled script state; a collectible one can be unloaded by Dispose.
    /// </summary>
    public ScriptingAssemblyLoadContext(string name, bool isCollectible) : base(name, isCollectible)
    {
    }

    /// <summary>
    /// Finds an assembly by name among the ones loaded into this context, then through the context's
    /// own resolution (extra paths and the default context).
    /// </summary>
    public bool TryResolve(AssemblyName assemblyName, out Assembly assembly)
    {
        assembly = Assemblies.FirstOrDefault(x => ReplHelper.AssemblyNameComparer.Equals(x.GetName(), assemblyName));
        if (assembly != null)
        {
            return true;
        }

        return ReplHelper.TryToLoadAssembly(this, assemblyName, out assembly);
    }
}
