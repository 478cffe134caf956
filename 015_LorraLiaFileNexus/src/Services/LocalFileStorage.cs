/*
 * Stores binary resources as files under one directory, each named by the lowercase hex SHA-256 of
 * its content. Save and OpenWrite hash the content, require the ref's Uri path (leading slash
 * removed) to equal that hash ignoring case, and skip writing when a file with that name already
 * holds the same content. Load, OpenRead and ResolveFilePath map a Uri path into the directory and
 * reject any path that resolves outside it. Copy duplicates a stored file into another directory
 * without overwriting. Support is decided only by whether the Uri is a file Uri.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace LorraLia.FileNexus.Services;

public sealed partial class LocalFileStorage : ILocalResourceRefStorage
{
    /// <summary>
    /// Creates FileNexus/Local under the data directory, or reuses it if it exists, and makes it
    /// the storage root.
    /// </summary>
    public static LocalFileStorage ForDataFolder(DirectoryInfo dataDirectory)
    {
        return new LocalFileStorage(dataDirectory.CreateSubdirectory("FileNexus").CreateSubdirectory("Local"));
    }
    
    public DirectoryInfo StorageDirectory { get; }


    /// <summary>
    /// Wraps the array in a read-only stream and reuses the stream overload, so both overloads
    /// produce identical text.
    /// </summary>
    public async Task<string> CalculateHash(byte[] data)
    {
        using var stream = new MemoryStream(data, writable: false);
        return await CalculateHash(stream);
    }

    /// <summary>
    /// Hashes from the stream's current position to its end; the 32-byte digest becomes 64
    /// lowercase hex characters, e.g. byte 0x0A becomes "0a".
    /// </summary>
    public async Task<string> CalculateHash(Stream data)
    {
        using var hasher = SHA256.Create();
        var hash = await hasher.ComputeHashAsync(data);
        return string.Concat(hash.Select(b => b.ToString("x2")));
    }

    public FileInfo ResolveFilePath(Uri resourceUri)
    {
        var filePath = ResolveStoragePath(resourceUri);
        return new FileInfo(filePath);
    }

    /// <summary>
    /// Example: with root /data/Local and Uri path /ab12, the result is /data/Local/ab12; a path
    /// that normalizes to somewhere outside the root throws ArgumentException.
    /// </summary>
    private string ResolveStoragePath(Uri resourceUri)
    {
        var baseDirectory = Path.GetFullPath(StorageDirectory.FullName);
        var filePath = Path.GetFullPath(Path.Combine(baseDirectory, resourceUri.AbsolutePath.TrimStart('/')));
        // Adding the trailing separator keeps a sibling such as /data/LocalOther from passing the
        // prefix check.
        var basePrefix = Path.EndsInDirectorySeparator(baseDirectory) ? baseDirectory : baseDirectory + Path.DirectorySeparatorChar;
        // Ordinal comparison, so the check is case-sensitive.
        if (!filePath.StartsWith(basePrefix, StringComparison.Ordinal))
        {
            throw new ArgumentException($"Resource path `{resourceUri.AbsolutePath}` is outside of storage directory {baseDirectory}", nameof(resourceUri));
        }
        return filePath;
    }

    public async Task Copy(Uri resourceUri, DirectoryInfo appDirectory)
    {
        // A missing source only logs a warning and returns, so the caller sees no error.
        var sourceFile = ResolveFilePath(resourceUri);
        if (!sourceFile.Exists)
        {
            log.Warn($"Failed to find source file in {StorageDirectory.FullName}: `{resourceUri.AbsolutePath}` {resourceUri.IsFile}");
            return;
        }
        var targetFile = new FileInfo(Path.Combine(appDirectory.FullName, sourceFile.Name));
        log.Debug($"Creating directory {appDirectory.FullName}");
        // Created before the existence check, so the target directory exists even when nothing is
        // copied.
        appDirectory.Create();
        // An existing file with the same name is kept as is; its contents are not compared.
        if (targetFile.Exists)
        {
            log.Debug($"Skip copying {sourceFile.FullName}, target {targetFile.FullName} is already present");
            return;
        }
        using var originalFile = sourceFile.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
        // CreateNew throws if the file appears between the check above and this open.
        await using var targetFileStream = targetFile.Open(FileMode.CreateNew, FileAccess.Write, FileShare.Write);
        await originalFile.CopyToAsync(targetFileStream);
        await targetFileStream.FlushAsync();
        log.Info($"Copied resource file {sourceFile.FullName} -> {targetFile.FullName} | {resourceUri}");
    }
    
    public async Task<Uri> Save(BinaryResourceRef resourceRef)
    {
        // Example: content hashing to "ab12…" requires an Id path of /ab12… in any case; a
        // mismatch throws before anything touches disk.
        var expHash = await CalculateHash(resourceRef.Value);
        var currentHash = resourceRef.Id.AbsolutePath.TrimStart('/');
        if (!string.Equals(expHash, currentHash, StringComparison.OrdinalIgnoreCase))
        {
            throw new ApplicationException($"Hash mismatch for the resource {resourceRef}: expected `{expHash}`, actual `{currentHash}`");
        }
        // Combined directly rather than through ResolveStoragePath; the name has just matched a
        // hex digest, so it stays inside the root.
        var storageFilePath = Path.Combine(StorageDirectory.FullName, currentHash);
        var storageFile = new FileInfo(storageFilePath);
        if (storageFile.Exists)
        {
            // Reads the existing file fully and compares its digest with that of the incoming
            // bytes; a differing file throws instead of being overwritten.
            if (!sha.ComputeHash(File.ReadAllBytes(storageFilePath)).SequenceEqual(sha.ComputeHash(resourceRef.Value, 0, resourceRef.Value.Length)))
            {
                throw new ApplicationException($"File {storageFile.FullName} has a hash mismatch");
            }
            log.Debug($"File {currentHash} already exists in {StorageDirectory.FullName}, will skip writing");
            // Returns the caller's Id unchanged whether or not anything was written.
            return resourceRef.Id;
        }
        log.Debug($"Writing {resourceRef.Value.Length.FormatBytes()} to file {currentHash} (in {StorageDirectory.FullName})");
        await using var fileStream = File.Create(storageFilePath);
        await fileStream.WriteAsync(resourceRef.Value);
        await fileStream.FlushAsync();
        return resourceRef.Id;
    }

    public async Task<Uri> OpenWrite(Stream content, BinaryResourceRef metadata, CancellationToken ct = default)
    {
        // Hashing reads the stream to its end, which is why the content is rewound below before
        // copying.
        var hash = await CalculateHash(content);
        var currentHash = metadata.Id.AbsolutePath.TrimStart('/');
        if (!string.Equals(hash, currentHash, StringComparison.OrdinalIgnoreCase))
        {
            throw new ApplicationException($"Hash mismatch for the resource {metadata}: expected `{hash}`, actual `{currentHash}`");
        }
        
        var storageFilePath = Path.Combine(StorageDirectory.FullName, currentHash);
        var storageFile = new FileInfo(storageFilePath);
        if (storageFile.Exists)
        {
            // Verify hash matches when file exists
            var existingHash = await CalculateHash(await File.ReadAllBytesAsync(storageFilePath, ct));
            if (!string.Equals(existingHash, hash, StringComparison.OrdinalIgnoreCase))
            {
                throw new ApplicationException($"File {storageFile.FullName} has a hash mismatch");
            }
            log.Debug($"File {currentHash} already exists in {StorageDirectory.FullName}, will skip writing");
            return metadata.Id;
        }
        
        // Rewinds after hashing so the copy writes the whole content from the start.
        if (content.CanSeek)
        {
            content.Position = 0;
        }
        
        log.Debug($"Writing {content.Length.FormatBytes()} to file {currentHash} (in {StorageDirectory.FullName})");
        await using var fileStream = File.Create(storageFilePath);
        await content.CopyToAsync(fileStream, ct);
        await fileStream.FlushAsync(ct);
        
        return metadata.Id;
    }

    public async Task<BinaryResourceRef> Load(Uri resourceUri)
    {
        // Goes through the containment check, so an outside path throws before any read.
        var filePath = ResolveStoragePath(resourceUri);
        var data = await File.ReadAllBytesAsync(filePath);
        return new BinaryResourceRef(resourceUri, data);
    }
    
    public Task<ResourceStreamHandle> OpenRead(Uri resourceUri, CancellationToken ct = default)
    {
        var filePath = ResolveFilePath(resourceUri).FullName;
        // The ref handed back carries only the Uri; the bytes are read through the stream.
        var resource = new BinaryResourceRef(resourceUri);
        
        if (!File.Exists(filePath))
        {
            log.Debug($"Storage file not found at: {filePath}");
            throw new FileNotFoundException($"Storage file not found at: {filePath}");
        }

        try
        {
            // FileShare.Delete lets the file be deleted or renamed while this stream is still
            // open.
            var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
            var handle = new ResourceStreamHandle(stream, resource);
            
            return Task.FromResult(handle);
        }
        catch (Exception ex)
        {
            // Logs and rethrows, so the caller still receives the original exception type.
            log.Warn($"Failed to open stream for file at: {filePath}", ex);
            throw;
        }
    }
    
    /// <summary>
    /// Any file Uri qualifies, whether or not its path lies under this storage directory.
    /// </summary>
    public bool IsSupported(Uri resourceUri)
    {
        return resourceUri.IsFile;
    }

    public bool IsSupported(BinaryResourceRef resourceRef)
    {
        return IsSupported(resourceRef.Id);
    }
}
