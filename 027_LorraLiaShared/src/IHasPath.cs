/*
 * Read-only full path and path, alongside the name inherited from IHasName.
 */
namespace LorraLia.Shared;

public interface IHasPath : IHasName
{
    string FullPath { get; }

    string Path { get; }
}
