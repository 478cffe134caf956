/*
 * Defines the saved settings of a node: its name, enabled flag, editor position, and child
 * settings wrapped in metadata.
 */
using System.Collections.Generic;
using System.Numerics;
using LorraLia.Shared;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Nodes;

public interface IBTNodeProperties : IAuraProperties
{
    string Name { get; set; }
        
    bool IsEnabled { get; set; }
        
    Vector2 Position { get; set; }
        
    /// <summary>
    /// Holds each child's settings wrapped in PoeConfigMetadata, so a tree is saved as nested
    /// properties.
    /// </summary>
    IList<PoeConfigMetadata<IAuraProperties>> Children { get; set; }
}
