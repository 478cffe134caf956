/*
 * Holds the settings of a trigger tied to a hotkey: the key text, how the key behaves (Toggle by
 * default), an optional HotkeySet, key-handling flags and an evaluator over linked auras and
 * folders. The linked-id views and ReplaceId all go through EvaluatorProperties, so link data
 * lives in one place. The obsolete AuraIds array is still written to JSON. ToString, GetHashCode
 * and Equals give a readable dump and value equality for the record.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using Newtonsoft.Json;
using TordaLor.Scaffolding;
using TordaLor.UI;

namespace LorraLia.DefaultAuras.Triggers.HotkeyIsActive
{
    public sealed record HotkeyIsActiveProperties : AuraTriggerPropertiesBase, IHasLinkedAuraIds, IEquatable<HotkeyIsActiveProperties>
    {
        /// <summary>
        /// Still marked JsonProperty so saved data keeps this array; ToString shows N/A when it is
        /// null.
        /// </summary>
        [Obsolete("Replaced with EvaluatorProperties")]
        [JsonProperty]
        public string[] AuraIds { get; set; } = Array.Empty<string>();

        /// <summary>
        /// Each new instance gets its own evaluator, set to operation mode All.
        /// </summary>
        public AuraEvaluatorProperties EvaluatorProperties { get; set; } = new()
        {
            OperationMode = AuraEvaluatorOperationMode.All,
        };

        public string Hotkey { get; set; } = default!;

        public HotkeyMode HotkeyMode { get; set; } = HotkeyMode.Toggle;

        public HotkeySet? HotkeySet { get; set; }

        public bool SuppressKey { get; set; }

        public bool IgnoreModifiers { get; set; }

        public bool HandleApplicationKeys { get; set; } = true;

        public bool ResetKeysIfLinkIsNotActive { get; set; }

        public bool IgnoreLinkIfHotkeyIsActive { get; set; }

        /// <summary>
        /// JsonIgnore keeps these computed views out of the saved JSON; they read through to
        /// EvaluatorProperties on each access.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<string> LinkedAuraIds => EvaluatorProperties.LinkedAuraIds;

        [JsonIgnore]
        public IReadOnlyList<string> LinkedFolderIds => EvaluatorProperties.LinkedFolderIds;
        
        public void ReplaceId(string previousId, string newId)
        {
            EvaluatorProperties.ReplaceId(previousId, newId);
        }

        public override int Version { get; set; } = 4;

        public override string ToString()
        {
            return
                $@"[HotkeyIsActive Version {Version}, Hotkey: {Hotkey}, Mode: {HotkeyMode}, HotkeySet: {HotkeySet?.ToString() ?? "Unassigned"}, ResetLinksOnReset: {ResetKeysIfLinkIsNotActive}, IgnoreLinkIfHotkeyIsActive: {IgnoreLinkIfHotkeyIsActive}, AuraIds: {AuraIds?.JoinStrings(" ") ?? "N/A"}, Evaluator: {EvaluatorProperties}]";
        }

        /// <summary>
        /// Only Hotkey feeds the hash, and Equals also requires equal Hotkey values, so equal
        /// instances hash alike; a null Hotkey hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return (Hotkey != null ? Hotkey.GetHashCode() : 0);
        }

        public bool Equals(HotkeyIsActiveProperties other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return String.Equals(Hotkey, other.Hotkey) &&
                   HotkeyMode == other.HotkeyMode && Equals(HotkeySet, other.HotkeySet) &&
                   SuppressKey == other.SuppressKey && IgnoreModifiers == other.IgnoreModifiers &&
                   ResetKeysIfLinkIsNotActive == other.ResetKeysIfLinkIsNotActive &&
                   IgnoreLinkIfHotkeyIsActive == other.IgnoreLinkIfHotkeyIsActive && Equals(AuraIds, other.AuraIds);
        }
    }
}
