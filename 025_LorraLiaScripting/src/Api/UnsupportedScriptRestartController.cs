/*
 * Restart controller for runtimes without restart support. It is reached only through the shared
 * Instance, and its request method throws NotSupportedException directly, so callers get the
 * exception at the call itself rather than from an awaited task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LorraLia.Scripting.Api
{
    public sealed class UnsupportedScriptRestartController : IScriptRestartController
    {
        private UnsupportedScriptRestartController()
        {
        }

        public static UnsupportedScriptRestartController Instance { get; } = new();

        public Task RequestRestartAsync(ScriptRestartRequest request, CancellationToken cancellationToken = default)
        {
            throw new NotSupportedException("LorraLia script restart APIs are available in a future runtime update.");
        }
    }
}
