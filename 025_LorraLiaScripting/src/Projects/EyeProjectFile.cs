/*
 * Serializable source file entry of a script project, holding name, relative path, revision and
 * content. Json.NET skips FullPath, so it is unset after deserialization until something assigns
 * it. Equality compares FullPath, Name, Path and Content with ordinal string comparison, and also
 * requires the same Revision.
 */
using System;
using System.Reactive.Disposables;
using LorraLia.Shared;
using JetBrains.Annotations;
using Newtonsoft.Json;
using TordaLor;

namespace LorraLia.Scripting.Projects
{
    public sealed partial record EyeProjectFile : ICanSetPath, IEquatable<EyeProjectFile>
    {
        [JsonIgnore]
        public string FullPath { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public long Revision { get; set; }
        public string Content { get; set; }

        public override string ToString()
        {
            return $"{FullPath}(Revision: {Revision}), (Content: {Content}))";
        }

        /// <summary>
        /// Hashing on Revision alone keeps equal files hashing alike, because Equals also requires
        /// matching revisions.
        /// </summary>
        public override int GetHashCode()
        {
            return Revision.GetHashCode();
        }

        public bool Equals(EyeProjectFile other)
        {
            return other is not null &&
                   string.Equals(FullPath, other.FullPath) &&
                   string.Equals(Name, other.Name) &&
                   string.Equals(Path, other.Path) &&
                   Revision == other.Revision &&
		           string.Equals(Content, other.Content);
        }
    }
}
