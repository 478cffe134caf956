/*
 * Marks an object that carries a writable archived flag.
 */
namespace LorraLia.Shared;

public interface ICanBeArchived
{
    bool IsArchived { get; set; }
}
