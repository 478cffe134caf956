namespace TordaLor.Squirrel.Updater
{
    /// <summary>
    /// Where updates come from.
    /// </summary>
    internal sealed record UpdateSourceInfo
    {
        public string Id { get; init; }

        public string Uri { get; init; }
    }
}
