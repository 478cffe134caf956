using LorraLia.BehaviorTree.Nodes;

namespace LorraLia.OpenCVAuras.Nodes;

/// <summary>
/// Base of the settings of behavior tree nodes that search a captured frame (colour check, image search, ML
/// search, ML find class).
/// </summary>
public abstract record CaptureNodeProperties : BTActionNodePropertiesBase
{
}
