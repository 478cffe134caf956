namespace TordaLor.Squirrel.Updater
{
    /// <summary>
    /// Where updates come from.
    /// </summary>
    internal sealed record UpdateSourceInfo
    {
        public string Id { get; init; }

        public string Uri { get; init; }

        /// <summary>
        /// A source is usable with an id and an absolute address.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(Id) && System.Uri.IsWellFormedUriString(Uri, System.UriKind.Absolute);
    }
}
