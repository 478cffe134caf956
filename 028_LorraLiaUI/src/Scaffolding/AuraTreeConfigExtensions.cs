/*
 * Extensions over an aura tree config that are used when packing and locating a profile. They make
 * a copy by serializing and deserializing, and check every aura for unsupported properties and
 * resource references, reporting all of them in one exception. The path helpers chain together:
 * EnumerateFolders feeds FindLongestCommonPath, and GetLongestCommonPath joins that result under
 * the root of SourceFileOrFolder, falling back to Source when nothing is left.
 */
using System.IO;
using LorraLia.Shared;
using LorraLia.UI.Core.Models;
using LorraLia.UI.Prism.Modularity;
using JetBrains.Annotations;
using TordaLor.IO;
using TordaLor.Linq;
using TordaLor.Modularity;
using TordaLor.Native;

namespace LorraLia.UI.Scaffolding;

public static class AuraTreeConfigExtensions
{
    /// <summary>
    /// The result is built only from the serializer's output, so any member the serializer does not
    /// write is not carried into the copy.
    /// </summary>
    public static AuraTreeConfig CloneViaSerialization(this AuraTreeConfig treeConfig, IConfigSerializer configSerializer)
    {
        Guard.ArgumentNotNull(treeConfig, nameof(treeConfig));
        Guard.ArgumentNotNull(configSerializer, nameof(configSerializer));
        var json = configSerializer.Serialize(treeConfig);
        return configSerializer.Deserialize<AuraTreeConfig>(json);
    }
    
    public static void EnsureNoUnknownData([NotNull] this AuraTreeConfig treeConfig)
    {
        Guard.ArgumentNotNull(treeConfig, nameof(treeConfig));

        // Problems from all auras are collected first, so one exception lists every unsupported
        // property and resource, each on its own CRLF-separated line.
        var messages = new List<string>();
        foreach (var eyeItemEntry in treeConfig.AuraList)
        {
            var auraConfig = eyeItemEntry.Value;
            foreach (var unknownProperty in auraConfig
                         .EnumerateUnknownProperties())
            {
                messages.Add($"Property {unknownProperty.Metadata.Name} on {auraConfig.Name} is unsupported");
            }
            
            // After RemapResources runs, the collector's Resources are checked. Those whose
            // container type is named GenericReferencesProperty (compared by name, not by type)
            // are accepted, and any other is reported as unsupported.
            var resourceCollector = new ResourceCollector();
            auraConfig.RemapResources(resourceCollector);
            foreach (var unknownResourceProperty in resourceCollector.Resources)
            {
                if (unknownResourceProperty.PropertyInfo.ContainerType.Name != nameof(GenericReferencesProperty))
                {
                    messages.Add($"Resource property {unknownResourceProperty.RootSymbol}.{unknownResourceProperty.PropertyPath} on {auraConfig.Name} is unsupported");
                }
            }
        }

        if (messages.Count > 0)
        {
            throw new ApplicationException(
                $"Cannot pack profile because some of auras has unknown properties or resource references:\r\n{string.Join("\r\n", messages)}");
        }
    }
    
    /// <summary>
    /// Prefers SourceFileOrFolder; when that is null, uses the directory part of Source.
    /// </summary>
    public static string GetRootDirectory(this AuraTreeConfig treeConfig)
    {
        return treeConfig.SourceFileOrFolder ?? Path.GetDirectoryName(treeConfig.Source);
    }
    
    public static IReadOnlyList<OSPath> EnumerateFolders(this AuraTreeConfig treeConfig)
    {
        // An aura without a FolderPath counts as the empty path, and the result lists each folder
        // once, in sorted order.
        return treeConfig.AuraList.Select(x => x.Value.FolderPath ?? OSPath.Empty).Distinct().Order().ToArray();
    }
    
    /// <summary>
    /// Empty paths are dropped. A single remaining folder is returned as is; otherwise the sorted
    /// folders are reduced to their common prefix, and a null result becomes the empty path.
    /// </summary>
    public static string FindLongestCommonPath(this AuraTreeConfig treeConfig)
    {
        var folders = treeConfig.EnumerateFolders().WhereNotNull().Where(x => !x.IsEmpty).ToArray();
        if (folders.Length == 1)
        {
            return folders[0];
        }
        var result = folders.OrderBy(x => x).FindLongestCommonPath();
        return result ?? OSPath.Empty;
    }
    
    public static string GetLongestCommonPath(this AuraTreeConfig treeConfig)
    {
        var root = treeConfig.SourceFileOrFolder;
        var commonPath = treeConfig.FindLongestCommonPath();
        // Keeps the root of the path, then splits the rest on both separator kinds and drops empty segments;
        // for example, root "C:/a" and common "b\\c" give C:/, a, b, c. Source is used only if nothing is left.
        var rootPrefix = Path.GetPathRoot(root) ?? string.Empty;
        var result = $"{root?.Substring(rootPrefix.Length)}/{commonPath}".Split(new[] { '/', '\\', Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
        
        return result.Length > 0 ? Path.Combine(result.Prepend(rootPrefix).ToArray()) : treeConfig.Source;
    }
}
