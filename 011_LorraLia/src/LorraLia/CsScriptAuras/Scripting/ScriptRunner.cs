using System.Reflection;
using System.Threading.Tasks;
using LorraLia.CsScriptAuras.Scripting.UserSpace;

namespace LorraLia.CsScriptAuras.Scripting;

/// <summary>
/// Base of generated action scripts: the generated class declares <c>public void Execute()</c>
/// holding the user code, and Execute here runs it once at a time, like ScriptFunctionBase.
/// </summary>
public abstract class ScriptRunner : ScriptExecutorBase
{
    public async Task Execute()
    {
        if (IsRunning)
        {
            throw new InvalidOperationException("Can't run same script in parallel");
        }

        try
        {
            IsRunning = true;
            await Task.Run(() => InvokeScriptBody(this, Array.Empty<object>()), CancellationToken);
        }
        catch (Exception ex)
        {
            WriteToLog("ScriptRunner:" + ex.Message);
            throw;
        }
        finally
        {
            IsRunning = false;
        }
    }

    /// <summary>
    /// Calls the Execute method that the generated class itself declares with the given arguments,
    /// unwrapping the exception the user code threw.
    /// </summary>
    internal static object InvokeScriptBody(ScriptExecutorBase script, object[] args)
    {
        var argTypes = args.Select(x => x?.GetType() ?? typeof(object)).ToArray();
        var body = script.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .FirstOrDefault(x => x.Name == "Execute" && x.GetParameters().Length == args.Length);
        if (body == null)
        {
            throw new MissingMethodException(script.GetType().FullName, $"Execute({string.Join(", ", argTypes.Select(x => x.Name))})");
        }

        try
        {
            return body.Invoke(script, args);
        }
        catch (TargetInvocationException ex) when (ex.InnerException != null)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            throw;
        }
    }
}
