/*
 * Single-property contract that supplies a username string to its consumers.
 */
namespace LorraLia.Shared.Services;

public interface IUsernameProvider
{
    string Username { get; }
}
