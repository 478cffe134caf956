/*
 * Wraps a native 7-Zip library, loaded from an unmanaged\x64 folder under the application base
 * directory, to build .7z archives from a file list or a directory and to unpack archives into a
 * folder. Each public method reaches EnsureInitialized first, which loads the dll once per process
 * under a lock and points SevenZipSharp at it; later calls see the stored handle and return at
 * once. Both archive-building methods delete any old target, compress, refresh the FileInfo and
 * throw if the archive is still absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using SevenZip;
using CompressionLevel = System.IO.Compression.CompressionLevel;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();
    private static readonly string SharpLibraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"unmanaged", @"x64", "7z.dll");
    private static readonly object gate = new();
    /// <summary>
    /// Shared by all instances: null means not yet loaded. It is assigned only inside the lock, and
    /// nothing in this class clears or disposes it, so the dll stays loaded for the life of the
    /// process.
    /// </summary>
    private static Kernel32.SafeLibraryHandle libraryHandle;

    /// <summary>
    /// Only the x64 dll path is ever probed. Throwing here surfaces as a
    /// TypeInitializationException on the first use of the type.
    /// </summary>
    static SevenZipWrapper()
    {
        if (Environment.Is64BitProcess == false)
        {
            throw new PlatformNotSupportedException("Only x64 process supported");
        }
    }

    public SevenZipWrapper()
    {
        EnsureInitialized();
    }

    public void CreateArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        EnsureInitialized();

        if (archive == null)
        {
            throw new ArgumentNullException(nameof(archive));
        }

        if (files == null)
        {
            throw new ArgumentNullException(nameof(files));
        }

        // Null entries appear as "null" in this log line instead of being skipped.
        var filesStr = files.Select(static x => x != null ? $"{x.Name} ({x.Length})" : "null").JoinStrings(";");

        Log.Info($"Archiving {archive}: {filesStr}");

        // Nulls and duplicate paths differing only in case are dropped. For example, [a.txt,
        // A.TXT, null] yields one path against a count of 3, which triggers the warning below.
        var filesExist = files
            .Where(x => x != null)
            .Select(x => x.FullName)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
        if (filesExist.Length != files.Count)
        {
            var diff = files.Select(v => v?.FullName).JoinStrings(";");
            Log.Warn($"Files existing: {diff}");
        }

        // A failed delete is only logged, and compression still goes ahead against the existing
        // file.
        if (archive.Exists)
        {
            try
            {
                archive.Delete();
            }
            catch (Exception e)
            {
                Log.Warn($"Failed to cleanup file {archive.FullName}: {e.Message}");
            }
        }

        var compressor = new SevenZipCompressor
        {
            ArchiveFormat = OutArchiveFormat.SevenZip,
            CompressionLevel = SevenZip.CompressionLevel.Normal
        };

        compressor.CompressFiles(archive.FullName, filesExist);
        // FileInfo caches Exists and Length. Without Refresh, the check below would still see the
        // state from before the delete and compression.
        archive.Refresh();

        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Archive doesn't exist {archive}");
        }

        Log.Info($"Archive {archive} created, size: {archive.Length}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outDirectory)
    {
        // Convenience overload. All checks and work happen in the arguments overload.
        ExtractArchive(new SevenZipExtractArguments(archive, outDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        EnsureInitialized();

        if (arguments == null)
        {
            throw new ArgumentNullException(nameof(arguments));
        }

        Log.Info($"Extracting {arguments}");
        // The output folder is created so the extractor has somewhere to write.
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"Output directory doesn't exist, creating: {arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }

        // Disposing the extractor releases its hold on the archive file before the folder is
        // listed.
        using (var extractor = new SevenZipExtractor(arguments.Archive.FullName))
        {
            extractor.ExtractArchive(arguments.OutputDirectory.FullName);
        }

        // Lists only top-level files in the output folder, including any that were there before
        // extraction. Subfolders are not listed.
        Log.Info($"Extraction completed, unpacked files {arguments.OutputDirectory.EnumerateFiles().Select(static x => $"{x.Name} ({x.Length})").JoinStrings(", ")}");
    }

    /// <summary>
    /// The default NoCompression maps to SevenZip None, so files are stored without compression
    /// unless a level is passed.
    /// </summary>
    public void CreateFromDirectory(DirectoryInfo srcDirectory, FileInfo destinationArchiveFileName, CompressionLevel compressionLevel = CompressionLevel.NoCompression)
    {
        EnsureInitialized();

        Log.Info($"Archiving {srcDirectory.FullName} to {destinationArchiveFileName.FullName}");

        if (!srcDirectory.Exists)
        {
            throw new DirectoryNotFoundException("Directory doesn't exist: " + srcDirectory.FullName);
        }

        if (destinationArchiveFileName.Exists)
        {
            try
            {
                destinationArchiveFileName.Delete();
            }
            catch (Exception e)
            {
                Log.Warn($"Failed to cleanup file {destinationArchiveFileName.FullName}: {e.Message}");
            }
        }

        // Directory is null for a root path. The parent is created so the compressor can write the
        // archive.
        var directory = destinationArchiveFileName.Directory;
        if (directory == null)
        {
            throw new ArgumentException("Directory is null for file " + destinationArchiveFileName.FullName, nameof(destinationArchiveFileName));
        }

        if (!directory.Exists)
        {
            directory.Create();
        }

        var compressor = new SevenZipCompressor
        {
            ArchiveFormat = OutArchiveFormat.SevenZip,
            CompressionLevel = Convert(compressionLevel)
        };

        compressor.CompressDirectory(srcDirectory.FullName, destinationArchiveFileName.FullName);
        
        destinationArchiveFileName.Refresh();

        if (!destinationArchiveFileName.Exists)
        {
            throw new FileNotFoundException("Destination file doesn't exist: " + destinationArchiveFileName.FullName);
        }

        Log.Info($"Archive {destinationArchiveFileName.FullName} created, size: {destinationArchiveFileName.Length}");
    }

    /// <summary>
    /// Any unlisted enum value falls back to Normal.
    /// </summary>
    private static SevenZip.CompressionLevel Convert(System.IO.Compression.CompressionLevel optimal) =>
        optimal switch
        {
            System.IO.Compression.CompressionLevel.NoCompression => SevenZip.CompressionLevel.None,
            System.IO.Compression.CompressionLevel.Fastest => SevenZip.CompressionLevel.Fast,
            System.IO.Compression.CompressionLevel.Optimal => SevenZip.CompressionLevel.Normal,
            System.IO.Compression.CompressionLevel.SmallestSize => SevenZip.CompressionLevel.Ultra,
            _ => SevenZip.CompressionLevel.Normal
        };
    
    /// <summary>
    /// Double-checked locking. The outer check skips the lock once loaded, and the inner check
    /// stops a thread that waited on the lock from loading the dll a second time.
    /// </summary>
    private static void EnsureInitialized()
    {
        if (IsLibraryLoaded())
        {
            return;
        }

        lock (gate)
        {
            if (IsLibraryLoaded())
            {
                return;
            }

            if (File.Exists(SharpLibraryPath) == false)
            {
                var errorMessage = $"Library file not found: {SharpLibraryPath}";
                Log.Error(errorMessage);
                throw new FileNotFoundException(errorMessage, SharpLibraryPath);
            }
            
            libraryHandle = PInvoke.Kernel32.LoadLibrary(SharpLibraryPath);
            if (libraryHandle == null || libraryHandle.IsInvalid)
            {
                // The error code is read straight after the failed load, before any logging runs.
                var lastError = Kernel32.GetLastError();
                string errorMessage;
                errorMessage = $"Invalid value for library handle, LR: {lastError}, Path: {SharpLibraryPath}";
                Log.Error(errorMessage);
                throw new Win32Exception(lastError, errorMessage);
            }

            // Tells SevenZipSharp which dll to use for the compressor and extractor created later.
            SevenZipBase.SetLibraryPath(SharpLibraryPath);
            Log.Info($@"Loaded 7ZipSharp dll: {SharpLibraryPath}, handle: {libraryHandle.DangerousGetHandle().ToHexadecimal()}");
        }
    }

    /// <summary>
    /// Three outcomes: false when nothing is loaded, an exception for a handle that is set but
    /// invalid, true otherwise.
    /// </summary>
    internal static bool IsLibraryLoaded()
    {
        if (libraryHandle == null)
        {
            return false;
        }

        if (libraryHandle.IsInvalid)
        {
            throw new InvalidOperationException("Invalid handle for the library");
        }

        return true;
    }
}
