/*
 * Builds 7z archives from a list of files or from a whole directory, and extracts archives into a
 * folder, using the SevenZipSharp compressor and extractor. Every public entry point first makes
 * sure the native 7z.dll beside the application has been loaded. The load happens once per process
 * under a lock, and the resulting handle is static state shared by all instances. The creation
 * methods delete any existing target, compress, refresh the file info and throw if no archive
 * appeared.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using PInvoke;
using TordaLor.Exceptions;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using SevenZip;
namespace TordaLor.Services;

internal sealed class SevenZipArchiver :
    ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipArchiver).PrepareLogger();
    private static readonly string LibraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7zip", "7z.dll");
    private static readonly object LoadLock = new();


    /// <summary>
    /// Null until the first load attempt. It is assigned before the validity check, so a failed
    /// load leaves an invalid handle stored here.
    /// </summary>
    private static Kernel32.SafeLibraryHandle? LibraryHandle;

    /// <summary>
    /// A static constructor runs before any member is used. In a 32-bit process (pointer size 4)
    /// the type fails to initialise, and every later use throws TypeInitializationException.
    /// </summary>
    static SevenZipArchiver()
    {
        if (IntPtr.Size != 8)
        {
            throw new PlatformNotSupportedException("7zip assemblies only support x64 platform");
        }
    }

    public SevenZipArchiver()
    {
        // Loading here makes a missing DLL fail at construction. The repeated calls in each method
        // cost only a null check once the library is loaded.
        EnsureLibraryLoaded();
    }

    public void CreateArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        EnsureLibraryLoaded();

        if (archive == null)
        {
            throw new ArgumentNullException(nameof(archive));
        }
        if (files == null)
        {
            throw new ArgumentNullException(nameof(files));
        }

        // Null entries are logged as "null" instead of throwing. For example, a 10-byte a.txt plus
        // a null entry gives "a.txt (10b),null".
        var filesDescription = files.Select(static x => x != null ? $"{x.Name} ({x.Length}b)" : "null").JoinStrings(",");
        Log.Info($"Files to compress into archive {archive}: {filesDescription}");

        string[] filePaths = files.Where(static x => x != null)
            .Select(static x => x.FullName).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        if (filePaths.Length != files.Count)
        {
            string inputFiles = files.Select(static x => x?.FullName).JoinStrings(",");
            Log.Warn($"Duplicate files in input array, ignoring duplicates: {inputFiles}");
        }

        // A failed delete is only logged, and compression still goes ahead against the existing
        // file.
        if (archive.Exists)
        {
            try
            {
                archive.Delete();
            }
            catch (Exception ex)
            {
                Log.Warn($"Failed to delete archive file: {archive.FullName}, error: {ex.Message}");
            }
        }
            
        var compressor = new SevenZipCompressor
        {
            ArchiveFormat = OutArchiveFormat.SevenZip,
            CompressionLevel = CompressionLevel.Normal,
        };
            
        compressor.CompressFiles(archive.FullName, filePaths);
            
        // FileInfo caches Exists and Length from its first query. Without Refresh the check below
        // could see the state from before compression.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Failed to create archive: {archive}");
        }

        Log.Info($"Archive {archive} created, size: {archive.Length}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        // Packs the two values into the argument object so both overloads share one extraction
        // path.
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments args)
    {
        EnsureLibraryLoaded();

        if (args == null)
        {
            throw new ArgumentNullException(nameof(args));
        }

        Log.Info($"Extracting archive: {args}");
        if (!args.OutputDirectory.Exists)
        {
            Log.Info($"Creating target directory: {args.OutputDirectory}");
            args.OutputDirectory.Create();
        }
            
        // Disposing the extractor releases the archive before the output folder is listed.
        using (var extractor = new SevenZipExtractor(args.Archive.FullName))
        {
            extractor.ExtractArchive(args.OutputDirectory.FullName);
        }
            
            
        // Lists only files directly in the output folder; anything extracted into subfolders is
        // not shown.
        Log.Info($"Extracted files: {args.OutputDirectory.EnumerateFiles().Select(static x => $"{x.Name} ({x.Length}b)").JoinStrings(", ")}");
    }

    /// <summary>
    /// With the default NoCompression, the content is stored uncompressed through the None level
    /// unless the caller asks for more.
    /// </summary>
    public void CreateFromDirectory(DirectoryInfo directory, FileInfo archive, System.IO.Compression.CompressionLevel compressionLevel = System.IO.Compression.CompressionLevel.NoCompression)
    {
        EnsureLibraryLoaded();

        Log.Info($"Compressing directory {directory.FullName} into archive: {archive.FullName}");
        if (!directory.Exists)
        {
            throw new DirectoryNotFoundException($"Directory is missing: {directory.FullName}");
        }

        if (archive.Exists)
        {
            try
            {
                archive.Delete();
            }
            catch (Exception ex)
            {
                Log.Warn($"Failed to delete archive file: {archive.FullName}, error: {ex.Message}");
            }
        }

        DirectoryInfo? archiveDirectory = archive.Directory;
        if (archiveDirectory == null)
        {
            throw new ArgumentException($"Failed to create directory for archive: {archive.FullName}", nameof(archive));
        }

        // The archive's parent folder is created when missing so that the compressor can write the
        // file.
        if (!archiveDirectory.Exists)
        {
            archiveDirectory.Create();
        }

        var compressorArgs = new SevenZipCompressor
        {
            ArchiveFormat = OutArchiveFormat.SevenZip,
            CompressionLevel = ConvertCompressionLevel(compressionLevel),
        };
      
        compressorArgs.CompressDirectory(directory.FullName, archive.FullName);
            
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Failed to create archive file: {archive.FullName}");
        }

        Log.Info($"Archive created {archive.FullName}, size: {archive.Length}");
    }
                      
    /// <summary>
    /// Maps the BCL levels onto SevenZipSharp levels, for example SmallestSize becomes Ultra and
    /// Fastest becomes Fast. Any other value falls back to Normal.
    /// </summary>
    private static CompressionLevel ConvertCompressionLevel(System.IO.Compression.CompressionLevel level)
    {
        switch (level)
        {
            case System.IO.Compression.CompressionLevel.NoCompression:
                return CompressionLevel.None;
            case System.IO.Compression.CompressionLevel.Optimal:
                return CompressionLevel.Normal;
            case System.IO.Compression.CompressionLevel.SmallestSize:
                return CompressionLevel.Ultra;
            case System.IO.Compression.CompressionLevel.Fastest:
                return CompressionLevel.Fast;
            default:
                return CompressionLevel.Normal;
        }
    }
        
    private static void EnsureLibraryLoaded()
    {
        // The first check skips the lock once loading has finished. The second check, inside the
        // lock, stops two racing threads from both loading the library.
        if (IsLibraryLoaded())
        {
            return;
        }

        lock (LoadLock)
        {
            if (IsLibraryLoaded())
            {
                return;
            }

            if (!File.Exists(LibraryPath))
            {
                var message = $"Failed to find 7zip assembly: {LibraryPath}";
                Log.Error(message);
                throw new FileNotFoundException(message, LibraryPath);
            }
            LibraryHandle = Kernel32.LoadLibrary(LibraryPath);

            if (LibraryHandle is null || LibraryHandle.IsInvalid)
            {
                // Read straight after the failed LoadLibrary so that the error code belongs to
                // that call.
                var lastError = Kernel32.GetLastError();
                var errorMessage = $"Failed to load 7zip assembly {LibraryPath}, last win32: {lastError}";
                Log.Error(errorMessage);
                throw new Win32Exception(lastError, errorMessage);
            }
            // Pointing SevenZipSharp at the same path makes it use the module that was just loaded
            // and verified.
            SevenZipBase.SetLibraryPath(LibraryPath);

            Log.Info($"7-zip library {LibraryPath} was loaded, hModule: {LibraryHandle.DangerousGetHandle().ToHexadecimal()}");
        }
    }

    /// <summary>
    /// Returns false only before any load attempt. Once a stored handle is invalid, this throws
    /// rather than retrying, so every later entry point fails.
    /// </summary>
    internal static bool IsLibraryLoaded()
    {
        if (LibraryHandle is null)
        {
            return false;
        }

        if (LibraryHandle.IsInvalid)
        {
            throw new InvalidOperationException("7-zip lib handle is invalid");
        }

        return true;
    }
}
