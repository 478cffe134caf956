/*
 * Serializable settings for the graph overlay: its display flags and Rete arrange options. Linked
 * aura and folder ids are read through EvaluatorProperties, and id replacement is passed on to it.
 */
using System;
using System.Collections.Generic;
using BlazorReteJs.Api;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Overlays;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace LorraLia.DefaultAuras.Overlays.Graph;

public sealed record OverlayDependenciesViewerProperties : AuraOverlayPropertiesBase, IHasLinkedAuraIds
{
    public bool ShowEdges { get; set; }
    
    public bool ShowDependencies { get; set; }
    
    public bool ShowBackground { get; set; }
    
    public bool AutoArrange { get; set; }
    
    public ReteArrangeAlgorithm ArrangeAlgorithm { get; set; }
    
    public ReteArrangeDirection ArrangeDirection { get; set; }
    
    public AuraEvaluatorProperties EvaluatorProperties { get; set; }

    /// <summary>
    /// Both id lists are excluded from JSON because they are derived; when EvaluatorProperties is
    /// null, each yields an empty array rather than null.
    /// </summary>
    [JsonIgnore]
    public IReadOnlyList<string> LinkedAuraIds => EvaluatorProperties?.LinkedAuraIds ?? Array.Empty<string>();
    
    [JsonIgnore]
    public IReadOnlyList<string> LinkedFolderIds => EvaluatorProperties?.LinkedFolderIds ?? Array.Empty<string>();

    /// <summary>
    /// Passes the id swap on to the evaluator properties; when none are set, the call does nothing.
    /// </summary>
    public void ReplaceId(string previousId, string newId)
    {
        EvaluatorProperties?.ReplaceId(previousId, newId);
    }

    public override int Version { get; set; }
}
