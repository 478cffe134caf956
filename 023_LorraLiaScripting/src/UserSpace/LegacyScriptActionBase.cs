/*
 * Runs a legacy action script by calling ExecuteInternal with the executor's own
 * CancellationToken.
 */
using System.Threading.Tasks;
using LorraLia.Scripting.Scaffolding;

namespace LorraLia.Scripting.UserSpace
{
    public partial class LegacyScriptActionBase : LegacyScriptExecutorBase, ILegacyScriptAction
    {
        public Task Execute()
        {
            return ExecuteInternal(CancellationToken);
        }
    }
}
