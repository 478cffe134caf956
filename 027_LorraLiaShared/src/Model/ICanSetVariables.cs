/*
 * Read and write access to values by string key, typed as object.
 */
namespace LorraLia.Shared.Model;

public interface ICanSetVariables
{
    object this[string key] { get; set; }
}
