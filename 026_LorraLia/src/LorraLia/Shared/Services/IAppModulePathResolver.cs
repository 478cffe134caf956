/*
 * Maps a Prism module type to a directory on disk.
 */
using System.IO;
using Prism.Modularity;

namespace LorraLia.Shared.Services;

public interface IAppModulePathResolver
{
    DirectoryInfo ResolvePath<T>() where T : IModule;
}
