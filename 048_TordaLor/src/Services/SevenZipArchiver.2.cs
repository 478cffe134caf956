/*
 * Packs files or a whole directory into 7z archives and unpacks archives, through the SevenZip
 * compressor and extractor types backed by a native 7z.dll. The library sits in a Native folder
 * under the application base directory. It is loaded at most once per process into a shared static
 * handle, under a lock, and every public method checks that load first. Both create paths delete
 * any existing output first, then re-read the file system to confirm the archive was actually
 * written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using SevenZip;

namespace TordaLor.Services;

internal sealed class SevenZipArchiver : ISevenZipWrapper
{
    private static readonly IFluentLog Log;
    private static readonly string LibraryLocation;
    private static readonly object LockObject;
    /// <summary>
    /// Native module handle shared by all instances. It stays null until the first successful
    /// LoadLibrary, is written only under LockObject, and is read without the lock by
    /// IsLibraryLoaded.
    /// </summary>
    private static Kernel32.SafeLibraryHandle Library;

    static SevenZipArchiver()
    {
        Log = typeof(SevenZipArchiver).PrepareLogger();
        LibraryLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, nameof(Native), "7z.dll"); 
        LockObject = new object();

        // A throw from a static constructor makes every later use of the type fail with
        // TypeInitializationException, so a 32-bit process cannot use this class at all.
        if (IntPtr.Size != 8)
        {
            throw new PlatformNotSupportedException("Only x64 architecture is supported");
        }
    }

    public SevenZipArchiver()
    {
        EnsureLibraryLoaded();
    }

    public void CreateArchive([NotNull] FileInfo archive, [NotNull] IReadOnlyList<FileInfo> filesToAdd)
    {
        EnsureLibraryLoaded();
        if (archive == null)
        {
            throw new ArgumentNullException(nameof(archive));
        }

        if (filesToAdd == null)
        {
            throw new ArgumentNullException(nameof(filesToAdd));
        }
        // Builds a log-only list where null entries appear as "null". Reading Length touches the
        // file system, so each non-null entry must exist here.
        var files = string.Join(", ", filesToAdd.Select(x => x == null ? "null" : $"{x.Name} ({x.Length}b)"));
        Log.Info($"[7-Zip] Creating archive {archive}, files: {files}");

        // Drops nulls and collapses paths that differ only by case. For example, [C:\a.txt,
        // c:\A.TXT, null] gives one path.
        var validFilePaths = filesToAdd
            .Where(x => x != null)
            .Select(x => x.FullName)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();

        // The count differs when there are nulls or case-insensitive duplicates. The warning lists
        // every entry, and nulls show up empty.
        if (validFilePaths.Length != filesToAdd.Count)
        {
            var invalidFiles = string.Join(", ", filesToAdd.Select(x => x?.FullName));
            
            Log.Warn("[7-Zip] Archive contains invalid files: " + invalidFiles);
        }
            
        // A failed delete is only logged, and compression then runs against the file still on
        // disk.
        if (archive.Exists)
        {
            try
            {
                archive.Delete();
            }
            catch (Exception exception)
            {
                Log.Warn($"[7-Zip] Failed to delete outdated archive {archive.FullName}, error: {exception.Message}");
            }
        }
            
        var compressor = new SevenZipCompressor
        {
            ArchiveFormat = OutArchiveFormat.SevenZip,
            CompressionLevel = CompressionLevel.Normal,
        };
        compressor.CompressFiles(archive.FullName, validFilePaths);
            
        // FileInfo caches its state, so without Refresh, Exists would still report the value from
        // before compression.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"7z failed to create archive {archive}");
        }
        
        Log.Info($"[7-Zip] Created archive {archive} (size: {archive.Length})");
    }

    public void ExtractArchive([NotNull] FileInfo archive, DirectoryInfo outputDirectory)
    {
        // Bundles the two values into an arguments object so both overloads share one path.
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        EnsureLibraryLoaded();
        if (arguments == null)
        {
            throw new ArgumentNullException(nameof(arguments));
        }
            
        Log.Info($"[7-Zip] Extracting {arguments}");
            
        // Creates the target directory, including missing parents, before the extractor writes
        // into it.
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"[7-Zip] Creating directory {arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }

        using var extractor = new SevenZipExtractor(arguments.Archive.FullName);
        extractor.ExtractArchive(arguments.OutputDirectory.FullName);
            
        // Lists only files directly in the output directory. Extracted subdirectories and their
        // contents are not logged.
        Log.Info($"[7-Zip] Extracted: {arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings(", ")}");
    }
    /// <summary>
    /// The BCL compression level is translated by GetCompressionLevel, so the default NoCompression
    /// stores entries uncompressed (None).
    /// </summary>
    public void CreateFromDirectory([NotNull] DirectoryInfo sourceDirectory, [NotNull] FileInfo destination, System.IO.Compression.CompressionLevel compressionLevel = System.IO.Compression.CompressionLevel.NoCompression)
    {
        EnsureLibraryLoaded();
        Log.Info($"[7-Zip] Starting packing package {sourceDirectory.FullName} into {destination.FullName}");
        if (!sourceDirectory.Exists)
        {
            throw new DirectoryNotFoundException($"Package is missing: {sourceDirectory.FullName}");
        }

        if (destination.Exists)
        {
            try
            {
                destination.Delete();
            }
            catch (Exception exception)
            {
                Log.Warn($"[7-Zip] Failed to delete outdated destination package {destination.FullName}, error: {exception.Message}");
            }
        }

        // Directory is null only for a path with no parent, such as a root.
        var destinationDirectory = destination.Directory;
        if (destinationDirectory == null)
        {
            throw new ArgumentException($"Failed to read package destination directory, destination: {destination.FullName}", nameof(destination));
        }

        if (!destinationDirectory.Exists)
        {
            destinationDirectory.Create();
        }

        var compressor = new SevenZipCompressor
        {
            ArchiveFormat = OutArchiveFormat.SevenZip,
            CompressionLevel = GetCompressionLevel(compressionLevel),
        };
        compressor.CompressDirectory(sourceDirectory.FullName, destination.FullName);
        destination.Refresh();
            
        if (!destination.Exists)
        {
            throw new FileNotFoundException($"After package creation destination file {destination.FullName} is missing");
        }
            
        Log.Info($"[7-Zip] <<< Created package {destination.FullName} (size: {destination.Length} bytes)");
    }

    /// <summary>
    /// Maps BCL levels onto 7-Zip levels: NoCompression to None, Fastest to Fast, SmallestSize to
    /// Ultra. Optimal and any other value map to Normal.
    /// </summary>
    private static CompressionLevel GetCompressionLevel(System.IO.Compression.CompressionLevel level)
    {
        CompressionLevel result;
        switch (level)
        {
            case System.IO.Compression.CompressionLevel.NoCompression:
                result = CompressionLevel.None;
                break;
            case System.IO.Compression.CompressionLevel.Fastest:
                result = CompressionLevel.Fast;
                break;
            case System.IO.Compression.CompressionLevel.SmallestSize:
                result = CompressionLevel.Ultra;
                break;
            case System.IO.Compression.CompressionLevel.Optimal:
                result = CompressionLevel.Normal;
                break;
            default:
                result = CompressionLevel.Normal;
                break;
        }
        return result;
    }

    /// <summary>
    /// Double-checked locking: the first check avoids the lock once loading is done, and the second
    /// stops two threads that both saw null from loading twice.
    /// </summary>
    private static void EnsureLibraryLoaded()
    {
        if (IsLibraryLoaded())
        {
            return;
        }

        lock (LockObject)
        {
            if (IsLibraryLoaded())
            {
                return;
            }
            if (!File.Exists(LibraryLocation))
            {
                var message = "Library is missing at location " + LibraryLocation;
                Log.Error(message);
                throw new FileNotFoundException(message, LibraryLocation);
            }
            // The handle is stored before it is validated. An invalid handle therefore stays in
            // Library, and later calls get InvalidOperationException from IsLibraryLoaded instead
            // of retrying the load.
            Library = Kernel32.LoadLibrary(LibraryLocation);
            if (Library == null || Library.IsInvalid)
            {
                var lastError = Kernel32.GetLastError();
                var message = $"Failed to load library {LibraryLocation}, last error: {lastError}";
                Log.Error(message);
                throw new Win32Exception(lastError, message);
            }
            // Points the SevenZip types at the exact DLL just loaded. This runs only after the
            // handle checks pass.
            SevenZipCompressor.SetLibraryPath(LibraryLocation);
            Log.Info("Loaded 7Zip library at " + LibraryLocation + " " + Library.DangerousGetHandle().ToHexadecimal());
        }
    }

    /// <summary>
    /// Returns false only when nothing has been stored yet. A stored but invalid handle throws
    /// instead of reporting false.
    /// </summary>
    internal static bool IsLibraryLoaded()
    {
        if (Library == null)
        {
            return false;
        }
        if (Library.IsInvalid)
        {
            throw new InvalidOperationException("Invalid library handle");
        }
        return true;
    }
}
