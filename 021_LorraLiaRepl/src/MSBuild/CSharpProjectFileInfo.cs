/*
 * Reads an MSBuild C# project file into an immutable record and writes such a record back out as a
 * new SDK-style project. LoadFromFile parses the unevaluated project XML, takes the first property
 * of each wanted name, and turns FrameworkReference, PackageReference, Reference and
 * ProjectReference items into reference records. SaveToFile does not edit an existing file: it
 * builds a fresh project from the record's values plus a fixed set of properties, so anything the
 * record does not hold is dropped on a load-then-save round trip.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using Microsoft.Build.Construction;
using Microsoft.Build.Evaluation;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.MSBuild;

internal sealed record CSharpProjectFileInfo
{
  public Guid Id { get; init; }
  public ImmutableArray<CsharpPackageReference> FrameworkReferences { get; init; } = ImmutableArray<CsharpPackageReference>.Empty;
  public ImmutableArray<CsharpPackageReference> PackageReferences { get; init; } = ImmutableArray<CsharpPackageReference>.Empty;
  public ImmutableArray<CsharpProjectReference> ProjectReferences { get; init; } = ImmutableArray<CsharpProjectReference>.Empty;
  public ImmutableArray<CsharpAssemblyFileReference> References { get; init; } = ImmutableArray<CsharpAssemblyFileReference>.Empty;
  /// <summary>
  /// Extra properties written by SaveToFile after the fixed ones; LoadFromFile never fills this, so
  /// it is only set through an initializer or with-expression.
  /// </summary>
  public ImmutableDictionary<string, string> AdditionalProjectProperties { get; init; } = ImmutableDictionary<string, string>.Empty;

  /// <summary>
  /// These four are never defaulted and can be null unless LoadFromFile or an initializer sets
  /// them.
  /// </summary>
  public string TargetFramework { get; init; }
  public string RootNamespace { get; init; }
  public string ProjectName { get; init; }
  public string OutputType { get; init; }

  public static CSharpProjectFileInfo LoadFromFile(FileInfo file)
  {
    if (file == null)
    {
      throw new ArgumentNullException(nameof(file));
    }

    if (!file.Exists)
    {
      throw new FileNotFoundException($"Project file not found: {file.FullName}");
    }

    // ProjectRootElement.Open reads the XML without evaluating it, so imports,
    // Directory.Build.props and Condition attributes have no effect on what the lookups below see.
    var projectRoot = ProjectRootElement.Open(file.FullName, new ProjectCollection());
    if (projectRoot == null)
    {
      throw new InvalidDataException($"Failed to load project file: {file.FullName}");
    }

    // Property lookups take the first match in document order across all property groups; a
    // project that only declares TargetFrameworks (plural) fails here because the name must match
    // in full.
    var targetFramework =
      projectRoot.Properties.FirstOrDefault(p => string.Equals(p.Name, @"TargetFramework", StringComparison.OrdinalIgnoreCase))?.Value
      ?? throw new InvalidDataException("TargetFramework not found in project file.");

    var guidValue = projectRoot.Properties.FirstOrDefault(p => string.Equals(p.Name, @"ProjectGuid", StringComparison.OrdinalIgnoreCase))?.Value;
    // A missing or empty ProjectGuid yields a fresh random Guid on every load; a present but
    // unparsable one throws instead of falling back.
    var guid = Guid.NewGuid();
    if (!string.IsNullOrEmpty(guidValue) && !Guid.TryParse(guidValue, out guid))
    {
      throw new InvalidDataException($"Invalid ProjectGuid in project file - {guidValue}.");
    }

    // Whichever of RootNamespace or DefaultNamespace appears first in the file is used.
    var rootNamespaceValue = projectRoot.Properties.FirstOrDefault(p =>
        string.Equals(p.Name, @"RootNamespace", StringComparison.OrdinalIgnoreCase)
        || string.Equals(p.Name, @"DefaultNamespace", StringComparison.OrdinalIgnoreCase)
    )?.Value;

    var outputType = projectRoot.Properties.FirstOrDefault(p => string.Equals(p.Name, @"OutputType", StringComparison.OrdinalIgnoreCase))?.Value;

    var frameworkReferences = projectRoot.Items.Where(item => string.Equals(item.ItemType, @"FrameworkReference", StringComparison.OrdinalIgnoreCase))
      .Select(item => new CsharpPackageReference { Id = item.Include }).ToImmutableArray();

    var packageReferences = projectRoot.Items.Where(item => string.Equals(item.ItemType, @"PackageReference", StringComparison.OrdinalIgnoreCase))
      .Select(
        item => new CsharpPackageReference
        {
          Id = item.Include,
          Version = item.Metadata.FirstOrDefault(md => string.Equals(md.Name, @"Version", StringComparison.OrdinalIgnoreCase))?.Value
        }
      ).ToImmutableArray();

    // Reference metadata is read from child elements; for Private, a missing element becomes an
    // empty string, which fails TryParse and gives null, so "False" gives false but "yes" or no
    // element gives null.
    var references = projectRoot.Items.Where(item => string.Equals(item.ItemType, @"Reference", StringComparison.OrdinalIgnoreCase)).Select(
      item => new CsharpAssemblyFileReference
      {
        Id = item.Include,
        HintPath = item.Children.EmptyIfNull().OfType<ProjectMetadataElement>()
          .FirstOrDefault(x => string.Equals(x.ElementName, @"HintPath", StringComparison.OrdinalIgnoreCase))?.Value,
        Private = bool.TryParse(
          item.Children.EmptyIfNull().OfType<ProjectMetadataElement>()
            .FirstOrDefault(x => string.Equals(x.ElementName, @"Private", StringComparison.OrdinalIgnoreCase))?.Value
          ?? string.Empty,
          out var privateValue
        )
          ? privateValue
          : null
      }
    ).ToImmutableArray();

    var projectReferences = projectRoot.Items.Where(item => item.ItemType == @"ProjectReference").Select(
      item => new CsharpProjectReference
      {
        Path = item.Include
      }
    ).ToImmutableArray();

    var info = new CSharpProjectFileInfo
    {
      ProjectName = Path.GetFileNameWithoutExtension(file.Name),
      TargetFramework = targetFramework,
      Id = guid,
      RootNamespace = rootNamespaceValue,
      OutputType = outputType,
      FrameworkReferences = frameworkReferences,
      PackageReferences = packageReferences,
      ProjectReferences = projectReferences,
      References = references
    };

    return info;
  }

  public void SaveToFile(FileInfo file)
  {
    if (file.Directory == null)
    {
      throw new DirectoryNotFoundException($"Directory of file {file.FullName} could not be found.");
    }

    // Create does nothing if the directory already exists.
    file.Directory.Create();

    var projectRoot = ProjectRootElement.Create();
    // The SDK and the properties below are written for every project, whatever was read from the
    // source file.
    projectRoot.Sdk = "Microsoft.NET.Sdk.Razor";

    var propertyGroup = projectRoot.AddPropertyGroup();
    propertyGroup.AddProperty(@"ProjectGuid", Id.ToString());
    propertyGroup.AddProperty(@"TargetFramework", TargetFramework);
    propertyGroup.AddProperty(@"ImplicitUsings", @"enable");
    propertyGroup.AddProperty(@"Nullable", @"enable");
    propertyGroup.AddProperty(@"UseWPF", @"true");
    propertyGroup.AddProperty(@"UseWindowsForms", @"true");
    // Appends to any NoWarn value already defined rather than replacing it.
    propertyGroup.AddProperty("NoWarn", "$(NoWarn);NU1605");
    // Added after the fixed properties, so a key such as Nullable produces a second element, and
    // MSBuild evaluation keeps the later value.
    foreach (var kvp in AdditionalProjectProperties.EmptyIfNull())
    {
      propertyGroup.AddProperty(kvp.Key, kvp.Value);
    }

    if (!string.IsNullOrEmpty(OutputType))
    {
      propertyGroup.AddProperty(@"OutputType", OutputType);
    }

    if (!string.IsNullOrEmpty(RootNamespace))
    {
      propertyGroup.AddProperty(@"RootNamespace", RootNamespace);
    }

    // Each ItemGroup is created only when its list has entries, so the output never contains an
    // empty group.
    if (FrameworkReferences.Any())
    {
      var frameworkReferenceGroup = projectRoot.AddItemGroup();
      foreach (var packageReference in FrameworkReferences)
      {
        frameworkReferenceGroup.AddItem(@"FrameworkReference", packageReference.Id);
      }
    }

    if (PackageReferences.Any())
    {
      var packageReferenceGroup = projectRoot.AddItemGroup();
      foreach (var packageReference in PackageReferences)
      {
        var itemNode = packageReferenceGroup.AddItem(@"PackageReference", packageReference.Id);
        if (!string.IsNullOrEmpty(packageReference.Version))
        {
          // The final true writes Version as an attribute on the PackageReference element instead
          // of a child element.
          itemNode.AddMetadata(@"Version", packageReference.Version, true);
        }
      }
    }

    // Assembly References are written back with their HintPath and Private metadata as child
    // elements.
    if (References.Any())
    {
      var referenceGroup = projectRoot.AddItemGroup();
      foreach (var reference in References)
      {
        var referenceNode = referenceGroup.AddItem(@"Reference", reference.Id);
        if (!string.IsNullOrEmpty(reference.HintPath))
        {
          referenceNode.AddMetadata(@"HintPath", reference.HintPath);
        }

        if (reference.Private.HasValue)
        {
          // A null Private writes no element at all, mirroring how LoadFromFile maps a missing
          // element back to null.
          referenceNode.AddMetadata(@"Private", reference.Private.Value ? @"true" : @"false");
        }
      }
    }

    if (ProjectReferences.Any())
    {
      var projectReferenceGroup = projectRoot.AddItemGroup();
      foreach (var projectReference in ProjectReferences)
      {
        projectReferenceGroup.AddItem("ProjectReference", projectReference.Path);
      }
    }

    // Save writes the whole file, replacing any existing content at that path.
    projectRoot.Save(file.FullName);
  }
}
