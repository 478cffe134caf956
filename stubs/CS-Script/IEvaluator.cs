// Stand-in for CS-Script (not served): the evaluator contract the script compilers use.
using System.Reflection;

namespace CSScriptLib;

public interface IEvaluator
{
    /// <summary>
    /// When true, directives inside the script text add no references; only ReferenceAssembly does.
    /// </summary>
    bool DisableReferencingFromCode { get; set; }

    IEvaluator Clone(bool copyRefAssemblies = true);

    IEvaluator ReferenceAssembly(Assembly assembly);

    /// <summary>
    /// Compiles the code and returns a new instance of its first public class that is a T.
    /// </summary>
    T LoadCode<T>(string scriptText, params object[] args) where T : class;
}
