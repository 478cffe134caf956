/*
 * Adds a settable string Id that hides the read-only Id of both base interfaces.
 */
using TordaLor.Scaffolding;

namespace LorraLia.Shared;

public interface ICanSetId : IHasId, IHasTypedId<string>
{
    new string Id { get; set; }
}
