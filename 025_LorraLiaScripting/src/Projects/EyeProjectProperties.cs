/*
 * Persisted settings of a script project: identity, SDK version, package references, source files,
 * embedded resources, compile switches and the compiled script reference. The three collections
 * default to empty arrays, and Version starts at -1.
 */
using System;
using System.Reactive.Disposables;
using LorraLia.Repl;
using JetBrains.Annotations;
using Newtonsoft.Json;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Scripting.Projects
{
    public sealed partial record EyeProjectProperties : IPoeEyeConfigVersioned, IEquatable<EyeProjectProperties>
    {
        public string ProjectId { get; set; }
        public string ProjectName { get; set; }

        /// <summary>
        /// Version of project state (after deserialization)
        /// </summary>
        public string SdkVersion { get; set; }
        public CsharpPackageReference[] PackageReferences { get; set; } = ArrayEx<CsharpPackageReference>.EmptyArray;
        public EyeProjectFile[] Files { get; set; } = ArrayEx<EyeProjectFile>.EmptyArray;
        public BinaryResourceRef[] EmbeddedResources { get; set; } = ArrayEx<BinaryResourceRef>.EmptyArray;
        public bool PreserveBinaries { get; set; }
        public bool CompileOnLoad { get; set; }
        public bool CompileOnce { get; set; }
        public BinaryResourceRef CompiledScript { get; set; } = null!;
        public int Version { get; set; } = -1;

        public override string ToString()
        {
            return $"ProjectProperties(ProjectId: {ProjectId}), (ProjectName: {ProjectName}))";
        }

        public override int GetHashCode()
        {
            // Only ProjectId and ProjectName feed the hash; Equals requires both to match, so
            // equal instances hash alike.
            return (ProjectId?.GetHashCode() ?? 0) ^ (ProjectName?.GetHashCode() ?? 0);
        }

        public bool Equals(EyeProjectProperties other)
        {
            // The arrays and CompiledScript are compared through object.Equals, so the arrays
            // match only when they are the same instances, not when their contents agree.
            // CompileOnce and Version take no part in equality.
            return other is not null &&
                   string.Equals(ProjectId, other.ProjectId) &&
                   string.Equals(ProjectName, other.ProjectName) &&
                   string.Equals(SdkVersion, other.SdkVersion) &&
                   Equals(PackageReferences, other.PackageReferences) &&
                   Equals(Files, other.Files) &&
                   Equals(EmbeddedResources, other.EmbeddedResources) &&
                   Equals(PreserveBinaries, other.PreserveBinaries) &&
                   Equals(CompileOnLoad, other.CompileOnLoad) &&
                   Equals(CompiledScript, other.CompiledScript);
        }
    }
}
