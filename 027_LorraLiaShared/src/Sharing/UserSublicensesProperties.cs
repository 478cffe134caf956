/*
 * Groups a user's sublicensed shares with a version number.
 */
namespace LorraLia.Shared.Sharing;

public sealed record UserSublicensesProperties
{
    public SublicensedShareProperties[] Shares { get; set; } = [];
    
    public int Version { get; set; }
}
