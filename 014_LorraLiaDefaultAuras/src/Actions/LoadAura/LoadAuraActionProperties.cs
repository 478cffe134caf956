/*
 * Settings record for an action that loads, unloads or toggles linked auras. Linked ids come from
 * the nested evaluator rather than being stored here.
 */
#nullable enable
using System.Collections.Generic;

namespace LorraLia.DefaultAuras.Actions.LoadAura
{
    public sealed record LoadAuraActionProperties : LorraLia.Shared.Actions.AuraActionPropertiesBase, LorraLia.Shared.IHasLinkedAuraIds
    {
        public LorraLia.Shared.Modularity.AuraEvaluatorProperties EvaluatorProperties { get; set; } = new();

        public LoadAuraActionType ActionType { get; set; }

        /// <summary>
        /// JsonIgnore keeps these derived lists out of this record's JSON.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public System.Collections.Generic.IReadOnlyList<string> LinkedAuraIds => EvaluatorProperties.LinkedAuraIds;
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public System.Collections.Generic.IReadOnlyList<string> LinkedFolderIds => EvaluatorProperties.LinkedFolderIds;
        /// <summary>
        /// Renaming goes through the evaluator, which owns the id lists exposed above.
        /// </summary>
        public void ReplaceId(string previousId, string newId)
        {
            EvaluatorProperties.ReplaceId(previousId, newId);
        }

        public override int Version { get; set; }
    }
}
