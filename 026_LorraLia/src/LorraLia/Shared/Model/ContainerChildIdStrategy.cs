/*
 * The two ways an IEntityContainer can report its ChildIdStrategy.
 */
namespace LorraLia.Shared.Model;

public enum ContainerChildIdStrategy
{
    LinkedToContainer,
    IndependentChildren
}
