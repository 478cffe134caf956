/*
 * Index holder whose index can also be set.
 */
namespace LorraLia.Shared;

public interface ICanSetIndex : IHasIndex
{
    new int Index { get; set; }
}
