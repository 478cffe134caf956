/*
 * Uses the same compose, compile and create-executor pipeline as the action script. The code is
 * compiled with a bool result type, so the executor this produces returns a bool.
 */
using System.Threading.Tasks;
using LorraLia.CsScriptAuras.Services;
using TordaLor.Logging;

namespace LorraLia.CsScriptAuras.Scripting
{
    internal sealed class ConditionScript : ScriptBase<IScriptExecutor<bool>>
    {
        private readonly IScriptDependencyService dependencyService;
        private readonly IScriptCompiler scriptCompiler;

        public ConditionScript(IScriptDependencyService dependencyService, IScriptCompiler scriptCompiler) : base(dependencyService)
        {
            this.dependencyService = dependencyService;
            this.scriptCompiler = scriptCompiler;
        }

        protected override Task<ScriptDefinition> CompileScript(IFluentLog log)
        {
            var code = dependencyService.ComposeScripts(this);
            // The bool type argument here must match the one given to CreateExecutor below, since
            // that call receives the definition compiled here.
            return scriptCompiler.CompileScript<bool>(code, Context, log);
        }

        protected override Task<IScriptExecutor<bool>> ExecuteScript(ScriptDefinition definition, IFluentLog log)
        {
            return scriptCompiler.CreateExecutor<bool>(definition, log);
        }
    }
}
