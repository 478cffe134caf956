/*
 * Gives decorators their one wrapped child, taken as the first item of Children; DecoratedNode and
 * TickChild both go through GetChildOrThrow, which throws InvalidOperationException when Children
 * is empty.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LorraLia.BehaviorTree.Nodes;

public abstract class DecoratorNode<T> : NodeBase<T>, IDecoratorNode where T : BTDecoratorNodePropertiesBase, new()
{
    public IBTNode DecoratedNode => GetChildOrThrow();

    protected IBTNode GetChildOrThrow()
    {
        if (Children.Count == 0)
        {
            throw new InvalidOperationException($"Decorator {this} has no children");
        }

        return Children.Items.First();
    }

    protected IBTNode GetChildOrDefault()
    {
        // Returns null instead of throwing when there are no children.
        return Children.Items.FirstOrDefault();
    }

    /// <summary>
    /// Ticks the decorated child; throws when there is none.
    /// </summary>
    protected Task<NodeStatus> TickChild(CancellationToken cancellationToken)
    {
        return GetChildOrThrow().Tick(cancellationToken);
    }
}
