/*
 * Builds 7z archives from a file list or a whole directory, and unpacks an archive into a folder,
 * through the SevenZip managed library. Every public method first calls EnsureLibrary, which loads
 * the native 7z.dll from the Targets folder under the application base directory once per process
 * and passes its path to SevenZipCompressor. The handle sits in a static field shared by all
 * instances, and a lock with a second check stops two threads from loading it twice. The creation
 * methods delete any existing destination, compress, refresh the FileInfo, and throw if no file
 * appeared.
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

internal sealed class SevenZipArchiver : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipArchiver).PrepareLogger();
    private static readonly string LibraryPath;
    private static readonly object Guard = new();

    /// <summary>
    /// Null until the first load attempt, then kept for the life of the process; it is never
    /// released here, so the native module stays loaded.
    /// </summary>
    private static Kernel32.SafeLibraryHandle LibraryHandle;

    /// <summary>
    /// An exception thrown here surfaces to callers as a TypeInitializationException, so on a
    /// 32-bit process every use of this type fails.
    /// </summary>
    static SevenZipArchiver()
    {
        if (!Environment.Is64BitProcess)
        {
            throw new PlatformNotSupportedException("Expected 64bit platform for tordalor library");
        }

        LibraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Targets", "7z.dll");
    }

    public SevenZipArchiver()
    {
        // Loading here makes a missing or unloadable DLL fail at construction rather than at the
        // first archive call.
        EnsureLibrary();
    }
        
    public void CreateArchive(FileInfo destination, IReadOnlyList<FileInfo> sources)
    {
        EnsureLibrary();
        if (destination == null) 
        {
            throw new ArgumentNullException(nameof(destination));
        }

        if (sources == null)
        {
            throw new ArgumentNullException(nameof(sources));
        }

        var sourcesDisplay = sources.Select(x => x?.FullName).JoinStrings(", ");
        Log.Info($"Creating archive {destination}, sources\n{sourcesDisplay}");
            
        // Nulls are dropped and paths are deduplicated ignoring case, so "C:\a.txt" and "c:\A.TXT"
        // are compressed once.
        var sourcesFiltered = sources
            .Where(x => x != null)
            .Select(x => x.FullName)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();

        // Catches both nulls and duplicates by count: three inputs with one null give 2 here
        // against 3, which triggers the warning.
        if (sourcesFiltered.Length != sources.Count)
        {
            // Logs the whole input list, not only the dropped entries.
            var sourcesExcluded = sources.Select(x => x?.FullName).JoinStrings(", ");
            Log.Warn($"Provided file list contains invalid files:\n{sourcesExcluded}");
        }
            
        if (destination.Exists)
        {
            // A failed delete is only logged, and compression still goes to the same path.
            try
            {
                destination.Delete();
            }
            catch (Exception e)
            {
                Log.Warn($"Error removing existing file {destination.FullName}, will rewrite: {e.Message}");
            }
        }

        var tmp = new SevenZipCompressor
        {
            ArchiveFormat = OutArchiveFormat.SevenZip,
            CompressionLevel = SevenZip.CompressionLevel.Normal
        };

        tmp.CompressFiles(destination.FullName, sourcesFiltered);
            
        // FileInfo caches Exists and Length, so without Refresh the check below would still see
        // the state from before compression.
        destination.Refresh();
        if (!destination.Exists) 
        {
            throw new FileNotFoundException($"Destination file was not created: {destination.FullName}");
        }
            
        Log.Info($"Compressed files: {destination.FullName}, new size: {destination.Length}");
    }

    public void ExtractArchive(FileInfo source, DirectoryInfo destination)
    {
        ExtractArchive(new SevenZipExtractArguments(source, destination));
    }

    public void ExtractArchive(SevenZipExtractArguments args)
    {
        EnsureLibrary();
        if (args == default) 
        {
            throw new ArgumentNullException(nameof(args));
        }
            
        Log.Info($"Extracting archive: {args}");
        if (!args.OutputDirectory.Exists)
        {
            Log.Info($"Directory {args.OutputDirectory} does not exist, creating a new one");
            // DirectoryInfo.Create also creates any missing parent directories.
            args.OutputDirectory.Create();
        }
            
        // Disposing the extractor releases its hold on the archive file once extraction finishes.
        using (var extractor = new SevenZipExtractor(args.Archive.FullName))
        {
            extractor.ExtractArchive(args.OutputDirectory.FullName);
        }
            
        // Lists only top-level files, including any that were in the folder before extraction.
        Log.Info($"Extracted files:\n{args.OutputDirectory.EnumerateFiles().Select(x => x.FullName).JoinStrings("\n")}");
    }
        
    /// <summary>
    /// With the default level, files are stored uncompressed unless the caller passes another
    /// level.
    /// </summary>
    public void CreateFromDirectory(DirectoryInfo source, FileInfo destination, CompressionLevel compressionLevel = CompressionLevel.NoCompression)
    {
        EnsureLibrary();
        Log.Info($"Creating archive from directory: {source.FullName}, destination: {destination.FullName}");
        if (!source.Exists)
        {
            throw new DirectoryNotFoundException($"Source directory was not found: {source.FullName}");
        }
            
        if (destination.Exists)
        {
            try
            {
                destination.Delete();
            }
            catch (Exception e)
            {
                Log.Warn($"Error removing existing file {destination.FullName}, will rewrite: {e.Message}");
            }
        }

        // Directory is null when the destination path has no parent, such as a bare root.
        var directory = destination.Directory;
        if (directory == null)
        {
            throw new ArgumentException($"Destination file does not have a valid directory set: {destination.FullName}", nameof(destination));
        }

        if (!directory.Exists)
        {
            directory.Create();
        }

        var tmp = new SevenZipCompressor
        {
            ArchiveFormat = OutArchiveFormat.SevenZip,
            CompressionLevel = ConvertCompressionLevel(compressionLevel)
        };
        tmp.CompressDirectory(source.FullName, destination.FullName);
            
        destination.Refresh();
        if (!destination.Exists) 
        {
            throw new FileNotFoundException($"Destination file was not created: {destination.FullName}");
        }
            
        Log.Info($"Created destination file: {destination.FullName}, size: {destination.Length}");
    }

    /// <summary>
    /// Maps the .NET levels onto SevenZip levels, for example Fastest to Fast; any unrecognized
    /// value falls back to Normal.
    /// </summary>
    private static SevenZip.CompressionLevel ConvertCompressionLevel(CompressionLevel compressionLevel)
    {
        switch (compressionLevel)
        {
            case CompressionLevel.NoCompression:
                return SevenZip.CompressionLevel.None;
            case CompressionLevel.Fastest:
                return SevenZip.CompressionLevel.Fast;
            case CompressionLevel.Optimal:
                return SevenZip.CompressionLevel.Normal;
            case CompressionLevel.SmallestSize:
                return SevenZip.CompressionLevel.Ultra;
            default:
                return SevenZip.CompressionLevel.Normal;
        }
    }

    /// <summary>
    /// The unlocked check keeps the common already-loaded path free of locking, and the check
    /// inside the lock stops a second thread that was waiting from loading again.
    /// </summary>
    private static void EnsureLibrary()
    {
        if (IsLibraryLoaded())
        {
            return;
        }

        lock (Guard)
        {
            if (IsLibraryLoaded())
            {
                return;
            }

            if (!File.Exists(LibraryPath))
            {
                var message = $"Archive library was not found at {LibraryPath}";
                Log.Error(message);
                throw new FileNotFoundException(message, LibraryPath);
            }

            LibraryHandle = Kernel32.LoadLibrary(LibraryPath);
            // GetLastError is read straight after LoadLibrary so no other call can overwrite the
            // error code.
            if (LibraryHandle == null || LibraryHandle.IsInvalid)
            {
                Win32ErrorCode err = Kernel32.GetLastError();
                var msg = $"{err}: {LibraryPath}";

                Log.Error(msg);
                throw new Win32Exception(err, msg);
            }

            // Points SevenZipSharp at the same DLL that was just loaded, so its own loading uses
            // this path.
            SevenZipCompressor.SetLibraryPath(LibraryPath);
            Log.Info("Archive library " + LibraryPath + " is loaded, handle: " + LibraryHandle.DangerousGetHandle().ToHexadecimal());
        }
    }

    /// <summary>
    /// After a failed load the field still holds the invalid handle, so later calls throw
    /// InvalidOperationException here instead of trying the load again.
    /// </summary>
    internal static bool IsLibraryLoaded()
    {
        if (LibraryHandle == null)
        {
            return false;
        }

        if (LibraryHandle.IsInvalid)
        {
            throw new InvalidOperationException("Library was loaded but handle is invalid");
        }

        return true;
    }
}
