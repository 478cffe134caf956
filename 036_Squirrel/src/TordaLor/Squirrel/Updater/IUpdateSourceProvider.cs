using System.Collections.Generic;

namespace TordaLor.Squirrel.Updater
{
    internal interface IUpdateSourceProvider
    {
        UpdateSourceInfo UpdateSource { get; }

        string UpdateSourceId { get; }

        IReadOnlyList<UpdateSourceInfo> KnownSources { get; }
    }
}
