/*
 * Configures a trigger that depends on the state of other auras, with its settings held in one
 * EvaluatorProperties object that starts from its defaults. Linked aura and folder ids, ToString,
 * equality and hashing all read through to that object, and the two obsolete members take part in
 * none of them. ReplaceId assigns the object returned by WithReplacedId back to the property.
 */
using System;
using System.Collections.Generic;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Triggers;
using Newtonsoft.Json;
using TordaLor.Prism;

namespace LorraLia.DefaultAuras.Triggers.AuraIsActive
{
    public sealed record AuraIsActiveTriggerProperties : AuraTriggerPropertiesBase, IHasLinkedAuraIds, IEquatable<AuraIsActiveTriggerProperties>
    {
        /// <summary>
        /// Kept settable and without JsonIgnore, so Newtonsoft still reads and writes it, but
        /// nothing else in this record uses it.
        /// </summary>
        [Obsolete("Replaced with EvaluatorProperties")]
        public string[] AuraIds { get; set; }

        [Obsolete("Replaced with EvaluatorProperties")]
        public AuraIsActiveOperationMode OperationMode { get; set; }

        public AuraEvaluatorProperties EvaluatorProperties { get; set; } = new AuraEvaluatorProperties().WithDefaults();

        /// <summary>
        /// Left out of JSON; read from EvaluatorProperties.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<string> LinkedAuraIds => EvaluatorProperties.LinkedAuraIds;

        [JsonIgnore]
        public IReadOnlyList<string> LinkedFolderIds => EvaluatorProperties.LinkedFolderIds;

        public void ReplaceId(string previousId, string newId)
        {
            // Reassigns rather than editing in place, so LinkedAuraIds and LinkedFolderIds reflect
            // the returned object on their next read.
            EvaluatorProperties = EvaluatorProperties.WithReplacedId(previousId, newId);
        }

        public override int Version { get; set; } = 4;

        public override string ToString()
        {
            return EvaluatorProperties.ToString();
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = EvaluatorProperties.GetHashCode();
                hashCode = (hashCode * 397) ^ Version;
                return hashCode;
            }
        }

        public bool Equals(AuraIsActiveTriggerProperties other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(EvaluatorProperties, other.EvaluatorProperties) && Version == other.Version;
        }
    }
}
