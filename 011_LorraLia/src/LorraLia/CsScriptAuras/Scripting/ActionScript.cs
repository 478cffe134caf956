/*
 * Specializes the shared script pipeline for scripts run for their effect. It composes this
 * script's code together with the scripts it references, compiles it without a typed result, and
 * turns that definition into a plain ScriptExecutor.
 */
using System.Threading.Tasks;
using LorraLia.CsScriptAuras.Services;
using TordaLor.Logging;

namespace LorraLia.CsScriptAuras.Scripting
{
    internal sealed class ActionScript : ScriptBase<ScriptExecutor>
    {
        private readonly IScriptDependencyService dependencyService;
        private readonly IScriptCompiler scriptCompiler;

        public ActionScript(IScriptDependencyService dependencyService, IScriptCompiler scriptCompiler) : base(dependencyService)
        {
            this.dependencyService = dependencyService;
            this.scriptCompiler = scriptCompiler;
        }

        protected override Task<ScriptDefinition> CompileScript(IFluentLog log)
        {
            // Composition runs on every compile, so the current SourceCode of each referenced
            // script is read each time.
            var code = dependencyService.ComposeScripts(this);
            return scriptCompiler.CompileScript(code, Context, log);
        }

        protected override Task<ScriptExecutor> ExecuteScript(ScriptDefinition definition, IFluentLog log)
        {
            return scriptCompiler.CreateExecutor(definition, log);
        }
    }
}
