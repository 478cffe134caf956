/*
 * Legacy script executor that can be run as an awaitable action and disposed.
 */
using System.Threading.Tasks;
using TordaLor.Scaffolding;

namespace LorraLia.Scripting.Scaffolding
{
    public interface ILegacyScriptAction : ILegacyScriptExecutor, IDisposableReactiveObject
    {
        Task Execute();
    }
}
