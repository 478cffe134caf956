/*
 * Settings record for a macro-running action. It holds only evaluator properties and a version.
 */
#nullable enable
using System;

namespace LorraLia.DefaultAuras.Actions.ExecuteMacro
{
    public sealed record ExecuteMacroActionProperties : LorraLia.Shared.Actions.AuraActionPropertiesBase
    {
        /// <summary>
        /// Created eagerly so a new instance starts with a non-null evaluator.
        /// </summary>
        public LorraLia.Shared.Modularity.AuraEvaluatorProperties EvaluatorProperties { get; set; } = new();

        public override int Version { get; set; }
    }
}
