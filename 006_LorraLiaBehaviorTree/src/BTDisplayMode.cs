/*
 * Lists the two ways a tree can be displayed; Newtonsoft writes each one to JSON as its EnumMember
 * string.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.BehaviorTree;

[JsonConverter(typeof(StringEnumConverter))]
public enum BTDisplayMode
{
    [EnumMember(Value = "Graph")]
    [System.ComponentModel.Description("Graph")]
    Graph,
    /// <summary>
    /// Tree is stored in JSON as "TreeView" but its Description is "Tree".
    /// </summary>
    [EnumMember(Value = "TreeView")]
    [System.ComponentModel.Description("Tree")]
    Tree
}
