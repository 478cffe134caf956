/*
 * Asynchronous contract for asking the host to restart a running script.
 */
using System.Threading;
using System.Threading.Tasks;

namespace LorraLia.Scripting.Api
{
    public interface IScriptRestartController
    {
        Task RequestRestartAsync(ScriptRestartRequest request, CancellationToken cancellationToken = default);
    }
}
