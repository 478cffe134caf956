/*
 * Holds the JSON-serialized position settings for an aura action: bounds and offset rectangles, an
 * anchor type, and the ids of anchor auras. Those anchor ids make up the linked-aura set, and
 * ReplaceId rewrites them in place.
 */
using System.Collections.Immutable;
using System.Drawing;
using Newtonsoft.Json;
using Unity;
using LorraLia.Shared;
using LorraLia.Controls.Services.Regions;

namespace LorraLia.Controls.Models;

public sealed record ComplexPositionProperties : AuraActionPropertiesBase, IHasLinkedAuraIds
{
    private readonly IReadOnlySet<string> linkedFolderIds = new HashSet<string>();

    private int version = 1;

    public ComplexPositionProperties()
    {
    }

    public Rectangle Bounds { get; set; }

    public Rectangle Offset { get; set; }

    public string[]? AnchorAuraIds { get; set; }

    public RegionAnchorType AnchorType { get; set; }

    /// <summary>
    /// Rebuilt as a new set on each read and left out of JSON; empty when AnchorAuraIds is null.
    /// </summary>
    [JsonIgnore]
    public IReadOnlySet<string> LinkedAuraIds =>
        (IReadOnlySet<string>?) AnchorAuraIds?.ToImmutableHashSet() ?? new HashSet<string>();

    public IReadOnlySet<string> LinkedFolderIds => linkedFolderIds;

    public void ReplaceId(string previousId, string newId)
    {
        if (AnchorAuraIds == null)
            return;

        // Every matching entry is replaced, not only the first.
        for (var index = 0; index < AnchorAuraIds.Length; index++)
        {
            if (AnchorAuraIds[index] != previousId)
                continue;

            AnchorAuraIds[index] = newId;
        }
    }

    public override int Version
    {
        get => version;
        set => version = value;
    }
}
