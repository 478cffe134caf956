namespace LorraLia.Loader.Shared.Scaffolding;

public static class StringExtensions
{
}
