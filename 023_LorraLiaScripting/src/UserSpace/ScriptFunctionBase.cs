/*
 * Base for legacy scripts that take one input and return a result: Execute passes the input and
 * the executor's CancellationToken to the ExecuteInternal that subclasses implement.
 */
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Scripting.Scaffolding;

namespace LorraLia.Scripting.UserSpace
{
    public abstract class ScriptFunctionBase<T, TResult> : LegacyScriptExecutorBase, ILegacyScriptFunction<T, TResult>
    {
        public Task<TResult> Execute(T input)
        {
            return ExecuteInternal(input, CancellationToken);
        }

        protected abstract Task<TResult> ExecuteInternal(T input, CancellationToken cancellationToken);
    }
}
