/*
 * Stores the settings of an obsolete action that runs inline script text: the source, a flag for
 * showing the script log and a set of script references. Linked aura and folder ids and id
 * renaming are all delegated to ScriptReferences, so this record keeps no id state of its own.
 * Equality and hashing combine the base record's result with SourceCode, ShowScriptLog and
 * ScriptReferences.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Modularity;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Actions.ExecuteScript
{
    [Obsolete("Replaced by CsharpScriptTrigger")]
    public sealed record ExecuteScriptActionProperties :
        AuraActionPropertiesBase,
        IAuraProperties,
        IHasLinkedAuraIds,
        IEquatable<ExecuteScriptActionProperties>
    {
        public string SourceCode { get; set; }

        public bool ShowScriptLog { get; set; }

        public AuraEvaluatorProperties ScriptReferences { get; set; } = new();

        public override int Version { get; set; } = 2;

        /// <summary>
        /// Made from the aura ids of the references.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<string> LinkedAuraIds => Enumerable.Empty<string>()
            .Concat(ScriptReferences.LinkedAuraIds.EmptyIfNull())
            .ToArray();
        
        /// <summary>
        /// Mirrors the folder ids of the references.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<string> LinkedFolderIds => ScriptReferences.LinkedFolderIds;

        public void ReplaceId(string previousId, string newId)
        {
            // Only the references are rewritten; ids that appear inside the SourceCode text keep
            // their previous value.
            ScriptReferences.ReplaceId(previousId, newId);
        }

        public override string ToString()
        {
            // ShowScriptLog is left out of the printed text.
            return $"ExecuteScriptActionProperties : {new { ScriptReferences, SourceCode, }}";
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();
                // A null SourceCode adds 0; for example a base hash of 1 with null source gives 1
                // * 397 ^ 0 = 397, and a false ShowScriptLog (hash 0) then gives 397 * 397 ^ 0 =
                // 157609.
                hashCode = (hashCode * 397) ^ (SourceCode != null ? SourceCode.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ ShowScriptLog.GetHashCode();
                hashCode = (hashCode * 397) ^ (ScriptReferences != null ? ScriptReferences.GetHashCode() : 0);
                return hashCode;
            }
        }

        public bool Equals(ExecuteScriptActionProperties other)
        {
            return base.Equals(other) && 
                   SourceCode == other.SourceCode &&
                   ShowScriptLog == other.ShowScriptLog &&
                   Equals(ScriptReferences, other.ScriptReferences);
        }
    }
}
