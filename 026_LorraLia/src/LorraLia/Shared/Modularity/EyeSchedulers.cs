/*
 * Groups two string constants under EyeSchedulers, one named Triggers and one named Config.
 */
namespace LorraLia.Shared.Modularity;

public static class EyeSchedulers
{
    public const string Triggers = "Trggr";
    public const string Config = "Config";
}
