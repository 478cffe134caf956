/*
 * Settings record for a trigger that runs user C# source: the script text, log visibility, how
 * often it is evaluated, and evaluator references. It implements IExecuteScriptProperties, so code
 * written against that interface can read these values.
 */
using System;
using LorraLia.CsScriptAuras.Actions.ExecuteScript;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;

namespace LorraLia.CsScriptAuras.Triggers.ExecuteScript;

internal sealed record ExecuteScriptTriggerProperties : AuraTriggerPropertiesBase, IExecuteScriptProperties
{
    private AuraEvaluatorProperties scriptReferences;

    public override int Version { get; set; } = 1;

    /// <summary>
    /// The default is a starter Script class whose Execute method logs one info message.
    /// </summary>
    public string SourceCode { get; set; } = "\nusing System;\nusing System.Drawing;\nusing System.Windows;\nusing LorraLia.CsScriptAuras.Api;\nusing TordaLor;\n\npublic class Script {\n\n\tpublic void Execute() {\n\t\tLogger.Info(\"Hello from Script\");\n\t}\n}";
    public bool ShowScriptLog { get; set; } = true;
    /// <summary>
    /// Defaults to one evaluation per second.
    /// </summary>
    public TimeSpan EvaluationPeriod { get; set; } = TimeSpan.FromSeconds(1);

    public AuraEvaluatorProperties ScriptReferences
    {
        get => scriptReferences;
        set => scriptReferences = value;
    }
}
