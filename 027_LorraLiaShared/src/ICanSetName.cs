/*
 * Adds a setter to the Name of IHasName through a hiding property.
 */
namespace LorraLia.Shared;

public interface ICanSetName : IHasName
{
    new string Name { get; set; }
}
