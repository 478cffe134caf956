using TordaLor.Modularity;

namespace TordaLor.Squirrel.Updater
{
    /// <summary>
    /// Update settings: the update source and the id of the chosen one.
    /// </summary>
    internal sealed record UpdateSettingsConfig : IPoeEyeConfigVersioned
    {
        public UpdateSourceInfo UpdateSource { get; init; }

        public string UpdateSourceId { get; init; }

        public int Version { get; set; } = 1;
    }
}
