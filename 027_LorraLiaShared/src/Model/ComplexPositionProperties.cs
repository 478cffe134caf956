/*
 * Position settings for an aura: bounds and offset rectangles, two anchor types and the anchor
 * aura ids. The anchor ids are exposed as linked ids, and ReplaceId rewrites them when a linked
 * aura's id changes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TordaLor;
using TordaLor.Modularity;
using SixLabors.ImageSharp;

namespace LorraLia.Shared.Model
{
    public sealed record ComplexPositionProperties : AuraPropertiesBase, IHasLinkedAuraIds
    {
        /// <summary>
        /// A null AnchorAuraIds reads as an empty list here, so it does not stop the record from
        /// counting as empty.
        /// </summary>
        [JsonIgnore]
        public bool IsEmpty => Bounds.IsEmpty && Offset.IsEmpty && LinkedAuraIds.Count == 0;
        
        public Rectangle Bounds { get; set; }

        public Rectangle Offset { get; set; }

        public string[] AnchorAuraIds { get; set; }

        /// <summary>
        /// Stored in JSON under the name AnchorType.
        /// </summary>
        [JsonProperty("AnchorType")]
        public RegionAnchorType ContentAnchorType { get; set; }

        public RegionAnchorType PositionAnchorType { get; set; }

        [JsonIgnore]
        public IReadOnlyList<string> LinkedAuraIds => AnchorAuraIds ?? Array.Empty<string>();

        public IReadOnlyList<string> LinkedFolderIds { get; } = Array.Empty<string>();

        /// <summary>
        /// Edits the shared array in place and replaces every matching entry; when AnchorAuraIds is
        /// null, nothing happens.
        /// </summary>
        public void ReplaceId(string previousId, string newId)
        {
            if (AnchorAuraIds != null)
            {
                for (var i = 0; i < AnchorAuraIds.Length; i++)
                {
                    var id = AnchorAuraIds[i];
                    if (id == previousId)
                    {
                        AnchorAuraIds[i] = newId;
                    }
                }
            }
        }

        /// <summary>
        /// Always reads 2, and the empty setter drops any version that is assigned or read from
        /// JSON.
        /// </summary>
        public override int Version
        {
            get => 2;
            set { }
        }
    }
}
