/*
 * Settings record for an action that runs linked auras a number of times under a chosen strategy.
 * Linked aura and folder ids are not stored here. They are read through from the nested evaluator
 * properties.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.DefaultAuras.Actions.ExecuteAura
{
    public sealed record ExecuteAuraActionProperties : LorraLia.Shared.Actions.AuraActionPropertiesBase, LorraLia.Shared.IHasLinkedAuraIds
    {
        public int Times { get; set; }

        /// <summary>
        /// Initialized eagerly so a new instance starts with a non-null evaluator for the
        /// read-through properties below.
        /// </summary>
        public LorraLia.Shared.Modularity.AuraEvaluatorProperties EvaluatorProperties { get; set; } = new();

        /// <summary>
        /// JsonIgnore keeps these derived lists out of this record's JSON, so they are not written
        /// beside EvaluatorProperties.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public System.Collections.Generic.IReadOnlyList<string> LinkedAuraIds => EvaluatorProperties.LinkedAuraIds;
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public System.Collections.Generic.IReadOnlyList<string> LinkedFolderIds => EvaluatorProperties.LinkedFolderIds;
        public ExecuteAuraStrategy Strategy { get; set; }

        /// <summary>
        /// Delegates renaming to the evaluator, which owns the lists the properties above expose.
        /// </summary>
        public void ReplaceId(string previousId, string newId)
        {
            EvaluatorProperties.ReplaceId(previousId, newId);
        }

        public override int Version { get; set; }
    }
}
