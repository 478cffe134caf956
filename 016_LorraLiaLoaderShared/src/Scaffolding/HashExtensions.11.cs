namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Holds no members in this file.
    /// </summary>
    public static partial class HashExtensions
    {
    }
}
