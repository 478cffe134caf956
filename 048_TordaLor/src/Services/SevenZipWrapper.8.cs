/*
 * Wraps the native 7z library to build 7z archives from a list of files or from a directory, and
 * to extract an archive into a folder. The library is loaded once per process. The constructor and
 * every public method call EnsureAssemblyResolverInstalled, which loads the DLL under a lock into
 * the shared static handle and points SevenZipBase at it before any compressor or extractor is
 * built. The create methods delete any existing destination, compress, then refresh the FileInfo
 * to confirm the archive exists and log its size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using PInvoke;
using TordaLor.Exceptions;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using SevenZip;
using CompressionLevel = System.IO.Compression.CompressionLevel;
using SevenZipCompressionLevel = SevenZip.CompressionLevel;
using SevenZipCompressor = SevenZip.SevenZipCompressor;
using SevenZipExtractor = SevenZip.SevenZipExtractor;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();

    /// <summary>
    /// Resolved against the application base directory, not the working directory, so the DLL must
    /// sit in a cpp subfolder next to the binaries.
    /// </summary>
    private static readonly string DllPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cpp", "7z.dll");
    private static readonly object Sync = new();
    /// <summary>
    /// Shared by all instances; it stays null until the first load attempt, and
    /// IsAssemblyResolverInstalled treats a non-null handle as loaded.
    /// </summary>
    private static Kernel32.SafeLibraryHandle libraryHandle;

    static SevenZipWrapper()
    {
        // IntPtr.Size is 8 only in a 64-bit process, so in any other process the first use of the
        // type fails with a TypeInitializationException before any instance exists.
        if (IntPtr.Size != 8)
        {
            throw new PlatformNotSupportedException("x86 is not supported");
        }
    }
        
    public SevenZipWrapper()
    {
        EnsureAssemblyResolverInstalled();
    }
        
    public void CreateArchive(FileInfo destination, IReadOnlyList<FileInfo> source)
    {
        EnsureAssemblyResolverInstalled();
        if (destination == null)
        {
            throw new ArgumentNullException(nameof(destination));
        }
            
        if (source == null)
        {
            throw new ArgumentNullException(nameof(source));
        }

        var sourceFiles = source.Select(FormatSummary).JoinStrings(", ");
            
        Log.Info($"Compressing [{destination}] from sources [{sourceFiles}]");

        // Null entries are dropped and paths are compared case-insensitively, so [a.txt, A.TXT,
        // null] becomes one path; the count check below then fires for nulls as well as for
        // duplicates.
        var distinctSourceFiles = source
            .Where(x => x != null)
            .Select(x => x.FullName)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
            
        if (distinctSourceFiles.Length != source.Count)
        {
            var uniqueSourceFiles = source.Select(x => x?.FullName).JoinStrings(", ");
            Log.Warn($"Some of the files in the compression list have duplicates: {uniqueSourceFiles}");
        }
            
        // A failed delete is only logged, and compression still runs against the existing file.
        if (destination.Exists)
        {
            try
            {
                destination.Delete();
            }
            catch (Exception e)
            {
                Log.Warn($"Failed to free-up and overwrite existing file {destination.FullName}, error: {e.Message}");
            }
        }
            
        var lib = new SevenZipCompressor()
        {
            ArchiveFormat = OutArchiveFormat.SevenZip,
            CompressionLevel = SevenZipCompressionLevel.Normal,
        };
            
        lib.CompressFiles(destination.FullName, distinctSourceFiles);
            
        // FileInfo caches Exists and Length from its first query, so without Refresh this check
        // would still see the state from before compression.
        destination.Refresh();
        if (!destination.Exists)
        {
            throw new FileNotFoundException($"Failed to create SevenZip archive {destination}");
        }
            
        Log.Info($"Successfully created archive {destination}, size: {destination.Length}");
    }

    public void ExtractArchive(FileInfo source, DirectoryInfo destination)
    {
        ExtractArchive(new SevenZipExtractArguments(source, destination));
    }

    public void ExtractArchive(SevenZipExtractArguments source)
    {
        EnsureAssemblyResolverInstalled();
        if (source is null)
        {
            throw new ArgumentNullException(nameof(source));
        }
            
        Log.Info($"Extracting [{source}]");

        if (!source.OutputDirectory.Exists)
        {
            Log.Info($"Target directory does not exist, creating: {source.OutputDirectory}");
            source.OutputDirectory.Create();
        }
            
        using (var extractor = new SevenZipExtractor(source.Archive.FullName))
        {
            extractor.ExtractArchive(source.OutputDirectory.FullName);
        }

        // EnumerateFiles without options lists only the top level of the output directory, so
        // nested extracted files are missing from this log and files that were there before are
        // included.
        Log.Info($"Extracted 7z archive, \n{source.OutputDirectory.EnumerateFiles().Select(FormatDetails).JoinStrings(", \n")}");
    }

    /// <summary>
    /// Unlike CreateArchive, the level is chosen by the caller and defaults to NoCompression, which
    /// maps to SevenZip None; the parent directory of the destination is also created if missing.
    /// </summary>
    public void CreateFromDirectory(DirectoryInfo sourceDirectory, FileInfo destinationArchiveFileName, CompressionLevel compressionLevel = CompressionLevel.NoCompression)
    {
        EnsureAssemblyResolverInstalled();
        Log.Info("Creating archive with files from " + sourceDirectory.FullName + " into " + destinationArchiveFileName.FullName);
        if (!sourceDirectory.Exists)
        {
            throw new DirectoryNotFoundException($"Source does not exist: {sourceDirectory.FullName}");
        }
            
        if (destinationArchiveFileName.Exists)
        {
            try
            {
                destinationArchiveFileName.Delete();
            }
            catch (Exception e)
            {
                Log.Warn($"Failed to free-up and overwrite existing file {destinationArchiveFileName.FullName}, error: {e.Message}");
            }
        }
            
        var destinationDirectory = destinationArchiveFileName.Directory;
        // Directory is null when the destination path has no parent component, and compressing
        // cannot proceed without a folder to write into.
        if (destinationDirectory is null)
        {
            throw new ArgumentException($"Destination directory is null - {destinationArchiveFileName.FullName}", nameof(destinationArchiveFileName));
        }
            
        if (!destinationDirectory.Exists)
        {
            destinationDirectory.Create();
        }
            
        var lib = new SevenZipCompressor()
        {
            ArchiveFormat = OutArchiveFormat.SevenZip,
            CompressionLevel = GetCompressionLevel(compressionLevel),
        };
            
        lib.CompressDirectory(sourceDirectory.FullName, destinationArchiveFileName.FullName);
            
        destinationArchiveFileName.Refresh();
        if (!destinationArchiveFileName.Exists)
        {
            throw new FileNotFoundException($"Failed to create SevenZip archive {destinationArchiveFileName.FullName}");
        }
            
        Log.Info($"Successfully created archive {destinationArchiveFileName}, size: {destinationArchiveFileName.Length}");
    }

    /// <summary>
    /// Builds a name-and-size entry for the compression log, with separate resource text for a null
    /// entry. Length throws FileNotFoundException for a missing file, so a nonexistent source fails
    /// here, during logging, before compression starts.
    /// </summary>
    private static string FormatSummary(FileInfo file)
    {
        if (file == null)
        {
            return StringResources.GetString(31931);
        }

        return $"{file.Name}{StringResources.GetString(31928)}{file.Length}{StringResources.GetString(31907)}";
    }

    private static string FormatDetails(FileInfo file)
    {
        return $"{file.Name}{StringResources.GetString(31922)}{file.Length}{StringResources.GetString(31925)}";
    }

    /// <summary>
    /// Maps the framework levels onto SevenZip ones; any value outside the four named members, for
    /// example (CompressionLevel)42, falls back to Normal.
    /// </summary>
    private static SevenZipCompressionLevel GetCompressionLevel(CompressionLevel compressionLevel)
    {
        switch (compressionLevel)
        {
            case CompressionLevel.NoCompression:
                return SevenZipCompressionLevel.None;
            case CompressionLevel.Fastest:
                return SevenZipCompressionLevel.Fast;
            case CompressionLevel.Optimal:
                return SevenZipCompressionLevel.Normal;
            case CompressionLevel.SmallestSize:
                return SevenZipCompressionLevel.Ultra;
            default:
                return SevenZipCompressionLevel.Normal;
        }
    }

    /// <summary>
    /// Double-checked locking: the unlocked check keeps every call after the first cheap, and the
    /// second check inside the lock stops two threads that both saw null from loading the DLL
    /// twice.
    /// </summary>
    private static void EnsureAssemblyResolverInstalled()
    {
        if (IsAssemblyResolverInstalled())
        {
            return;
        }

        lock(Sync)
        {
            if (IsAssemblyResolverInstalled())
            {
                return;
            }

            if (!File.Exists(DllPath))
            {
                var message = "Can't load seven zip library, file not found: " + DllPath;
                Log.Error(message);
                throw new FileNotFoundException(message, DllPath);
            }

            // The handle is stored before it is validated, so after a failed load the static field
            // holds an invalid handle. Later calls then get InvalidOperationException from
            // IsAssemblyResolverInstalled instead of a new load attempt.
            libraryHandle = Kernel32.LoadLibrary(DllPath);
            // The property pattern matches both a null handle and one whose IsInvalid is true.
            if (libraryHandle is not { IsInvalid: false })
            {
                var lastError = Kernel32.GetLastError();
                var errorMessage = $"Failed to load 7z library from location {DllPath}, platform invoke error: {lastError}";
                Log.Error(errorMessage);
                throw new Win32Exception(lastError, errorMessage);
            }
                
            // Set only after the load succeeds, so SevenZipSharp is never given a path that failed
            // to load.
            SevenZipBase.SetLibraryPath(DllPath);
            Log.Info($"Successfully loaded assembly {DllPath}-> 0x{libraryHandle.DangerousGetHandle().ToHexadecimal()}");
        }
    }

    /// <summary>
    /// Returns false only before any load attempt; a stored invalid handle throws instead of
    /// returning false.
    /// </summary>
    internal static bool IsAssemblyResolverInstalled()
    {
        if (libraryHandle is null)
        {
            return false;
        }

        if (libraryHandle.IsInvalid)
        {
            throw new InvalidOperationException("Invalid dll library handle");
        }

        return true;
    }
}
