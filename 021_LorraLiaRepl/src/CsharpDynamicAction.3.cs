/*
 * Specialises CsharpDynamicMethod for Action<T> and names its one parameter "arg".
 */
namespace LorraLia.Repl;

public sealed class CsharpDynamicAction<T> : CsharpDynamicMethod<Action<T>>
{
    public string ParameterName => "arg";
}
