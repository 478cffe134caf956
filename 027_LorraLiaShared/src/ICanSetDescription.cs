/*
 * Adds a setter to the Description of IHasDescription, so one property can satisfy both.
 */
namespace LorraLia.Shared;

public interface ICanSetDescription : IHasDescription
{
    new string Description { get; set; }
}
