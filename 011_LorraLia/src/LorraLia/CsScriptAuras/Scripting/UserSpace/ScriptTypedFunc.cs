using System.Threading;
using System.Threading.Tasks;

namespace LorraLia.CsScriptAuras.Scripting.UserSpace;

/// <summary>
/// Base of generated function scripts: the generated class declares <c>public dynamic Execute()</c>
/// holding the user code; its value is converted to T.
/// </summary>
public abstract class ScriptTypedFunc<T> : ScriptFunctionBase<T>
{
    protected override Task<T> ExecuteInternal(CancellationToken cancellationToken)
    {
        return Task.Run(() => (T)ScriptRunner.InvokeScriptBody(this, Array.Empty<object>()), cancellationToken);
    }
}
