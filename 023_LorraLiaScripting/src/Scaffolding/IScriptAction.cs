/*
 * An executor whose Execute runs the script asynchronously and returns no value.
 */
using System.Threading.Tasks;
using TordaLor.Scaffolding;

namespace LorraLia.Scripting.Scaffolding;

public interface IScriptAction : IScriptExecutor
{
    Task Execute();
}
