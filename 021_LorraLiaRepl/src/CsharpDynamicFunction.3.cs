/*
 * Specialises CsharpDynamicMethod for Func<T, TResult> and names its one parameter "arg".
 */
namespace LorraLia.Repl;

public sealed class CsharpDynamicFunction<T, TResult> : CsharpDynamicMethod<Func<T, TResult>>
{
    public string ParameterName => "arg";
}
