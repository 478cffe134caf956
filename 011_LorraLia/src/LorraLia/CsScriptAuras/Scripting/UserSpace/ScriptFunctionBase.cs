/*
 * Base classes for script functions taking no input or one input; each Execute wraps the
 * subclass's ExecuteInternal with a one-run-at-a-time guard, error logging and cleanup. IsRunning
 * is set before awaiting and cleared in finally, so a failed run still frees the guard. Both pass
 * the inherited CancellationToken to ExecuteInternal.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using LorraLia.CsScriptAuras.Services;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;

namespace LorraLia.CsScriptAuras.Scripting.UserSpace;

public abstract class ScriptFunctionBase<T> : ScriptExecutorBase, IScriptFunction<T>
{
    protected abstract Task<T> ExecuteInternal(CancellationToken cancellationToken);

    public async Task<T> Execute()
    {
        // A call made while another run is pending throws here, before the try block, so its
        // finally never runs and the first run's flag stays set.
        if (IsRunning)
        {
            throw new InvalidOperationException("Can't run same script in parallel");
        }

        try
        {
            IsRunning = true;
            var result = await ExecuteInternal(CancellationToken);
            return result;
        }
        catch (Exception ex)
        {
            // The message is logged with a "ScriptFunction:" prefix, then rethrown unchanged so
            // callers still see the original exception and stack.
            WriteToLog("ScriptFunction:" + ex.Message);
            throw;
        }
        finally
        {
            IsRunning = false;
        }
    }
}

public abstract class ScriptFunctionBase<T, TResult> : ScriptExecutorBase, IScriptFunction<T, TResult>
{
    protected abstract Task<TResult> ExecuteInternal(T input, CancellationToken cancellationToken);

    public async Task<TResult> Execute(T input)
    {
        // Same guard as the no-input version; the input is handed to ExecuteInternal untouched.
        if (IsRunning)
        {
            throw new InvalidOperationException("Can't run same script in parallel");
        }
        
        try
        {
            IsRunning = true;
            var result = await ExecuteInternal(input, CancellationToken);
            return result;
        }
        catch (Exception ex)
        {
            WriteToLog("ScriptFunction:" + ex.Message);
            throw;
        }
        finally
        {
            IsRunning = false;
        }
    }
}
