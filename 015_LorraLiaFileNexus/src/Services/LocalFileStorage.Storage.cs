using System.IO;
using System.Security.Cryptography;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.FileNexus.Services;

/// <summary>
/// Content-addressed files in one folder: a resource with URI file:///&lt;sha256&gt; is stored as
/// the file named by that hash.
/// </summary>
public sealed partial class LocalFileStorage
{
    private static readonly IFluentLog log = typeof(LocalFileStorage).PrepareLogger();

    public LocalFileStorage(DirectoryInfo storageDirectory)
    {
        StorageDirectory = storageDirectory;
        storageDirectory.Create();
    }

    /// <summary>
    /// A new hasher per use, so concurrent saves never share one instance.
    /// </summary>
    private static SHA256 sha => SHA256.Create();
}
