/*
 * Points a state check at an aura, folder or item id, with an optional condition and optional
 * active and loaded flags. The derived Id drives emptiness and ToString. ReplaceId keeps all three
 * stored ids in step when an id is renamed.
 */
using System.Diagnostics.CodeAnalysis;
using LorraLia.Shared.Services;
using Newtonsoft.Json;
using TordaLor;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Modularity
{
    public sealed record AuraStateDescriptor
    {
        public string AuraId { get; set; }

        public string FolderId { get; set; }

        public string ItemId { get; set; }

        public AuraEvaluatorConditionType? Condition { get; set; }

        public bool? IsActive { get; set; }

        public bool? IsLoaded { get; set; }

        [JsonIgnore]
        public string Id
        {
            // Derived from ItemId, FolderId and AuraId through TextId.GetNonEmpty, in that
            // argument order.
            [return: NotNull] get => TextId.GetNonEmpty(ItemId, FolderId, AuraId);
        }

        [JsonIgnore]
        public bool IsEmpty => string.IsNullOrWhiteSpace(Id);

        /// <summary>
        /// An ItemId alone is not enough: validity needs AuraId or FolderId to be non-empty.
        /// </summary>
        [JsonIgnore]
        public bool IsValid => !string.IsNullOrEmpty(AuraId) || !string.IsNullOrEmpty(FolderId);

        /// <summary>
        /// Rewrites each of the three ids that equals previousId.
        /// </summary>
        public void ReplaceId(string previousId, string newId)
        {
            if (AuraId == previousId)
            {
                AuraId = newId;
            }

            if (FolderId == previousId)
            {
                FolderId = newId;
            }

            if (ItemId == previousId)
            {
                ItemId = newId;
            }
        }

        /// <summary>
        /// Returns the same derived Id, so two descriptors that derive the same Id print the same
        /// text.
        /// </summary>
        public override string ToString()
        {
            return Id;
        }
    }
}
