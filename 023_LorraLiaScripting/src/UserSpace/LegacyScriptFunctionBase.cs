/*
 * Base for legacy scripts that return a value: Execute passes the executor's CancellationToken to
 * the ExecuteInternal that subclasses implement.
 */
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Scripting.Scaffolding;

namespace LorraLia.Scripting.UserSpace
{
    public abstract class LegacyScriptFunctionBase<T> : LegacyScriptExecutorBase, ILegacyScriptFunction<T>
    {
        public Task<T> Execute()
        {
            return ExecuteInternal(CancellationToken);
        }

        protected abstract Task<T> ExecuteInternal(CancellationToken cancellationToken);
    }
}
