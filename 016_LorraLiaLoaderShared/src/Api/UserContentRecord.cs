/*
 * Pairs a user name with content text; either property stays null until assigned.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record UserContentRecord
{
    public string UserName { get; set; } = null!;

    public string Content { get; set; } = null!;
}
