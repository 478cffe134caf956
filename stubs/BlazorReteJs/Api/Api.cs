// Stand-in for BlazorReteJs.Api (library not served): graph elements, geometry and the layout
// settings that LorraLia stores.
namespace BlazorReteJs.Api;

/// <summary>
/// Layout algorithm used when the editor arranges the graph.
/// </summary>
public enum ReteArrangeAlgorithm
{
    JsnetworkX,
    DependencySorting
}

/// <summary>
/// Direction in which arranged nodes are laid out.
/// </summary>
public enum ReteArrangeDirection
{
    Column,
    Vertical,
    LeftToRight
}

/// <summary>
/// A node of the graph, identified by Id.
/// </summary>
public class ReteNode
{
    public string Id { get; init; }
}

/// <summary>
/// A link from an output of one node to an input of another.
/// </summary>
public class ReteConnection
{
    public string Id { get; init; }

    public string Source { get; init; }

    public string Target { get; init; }
}

public readonly record struct RetePoint(double X, double Y);

public readonly record struct ReteRectangle(double X, double Y, double Width, double Height);

/// <summary>
/// A value kept on the script side of a node, as last read.
/// </summary>
public interface IJsField<T>
{
    T Value { get; }
}
