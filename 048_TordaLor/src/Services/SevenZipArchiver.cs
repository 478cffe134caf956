/*
 * Creates and extracts 7z archives through a native 7z library, either from a list of files or
 * from a whole directory. Every public method first calls EnsureNativeModuleIsLoaded, which loads
 * the DLL from the Native folder once per process under a lock and points the SevenZip wrapper at
 * the same path. IsLibraryLoaded reads the static handle that this load stores. Both create
 * methods delete any existing archive, compress, refresh the FileInfo and throw if no file exists
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using JetBrains.Annotations;
using PInvoke;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipArchiver : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipArchiver).PrepareLogger();
    /// <summary>
    /// Resolved against the application base directory, so the working directory has no effect on
    /// which DLL is found.
    /// </summary>
    private static readonly string LibraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Native", "7z.dll");

    private static readonly object LoadLock = new object();
    /// <summary>
    /// Null until the first successful load, and only assigned inside LoadLock.
    /// </summary>
    private static Kernel32.SafeLibraryHandle LibraryHandle;

    static SevenZipArchiver()
    {
        // An 8-byte pointer means a 64-bit process; throwing from the type initializer makes every
        // later use of this type fail.
        if (IntPtr.Size != 8)
        {
            throw new PlatformNotSupportedException(@"7z.Lib supports x64 platform only");
        }
    }
    
    public SevenZipArchiver()
    {
        // Loading here makes construction fail at once when the DLL is absent, not at the first
        // archive call.
        EnsureNativeModuleIsLoaded();
    }

    public void CreateArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        EnsureNativeModuleIsLoaded();
        if (archive == null)
        {
            throw new ArgumentNullException("archive");
        }
        if (files == null)
        {
            throw new ArgumentNullException("files");
        }
        // Built from the raw input, so null entries appear in the log as "null".
        var inputFilesList = files.Select(x => x != null ? $"{x.Name} ({x.Length}b)" : "null").JoinStrings("\n");
        Log.Info(@$"[7z] Creating archive ({archive}) from files:\n{inputFilesList}");
        // Paths are deduplicated ignoring case; for example [C:\a.txt, null, C:\A.TXT] yields one
        // path against a count of three, which triggers the warning below.
        var nonNullFiles = files.Where(x => x != null).Select(x => x.FullName).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        if (nonNullFiles.Length != files.Count)
        {
            // Lists the whole input, not only the entries that were dropped.
            var notUsedFilesList = files.Select(x => x?.FullName).JoinStrings("\n");
            Log.Warn(@$"[7z] Null/duplicate input file encountered input files list:\n\t" + notUsedFilesList);
        }
        if (archive.Exists)
        {
            // A failed delete is only logged, and compression still runs against the existing
            // file.
            try
            {
                archive.Delete();
            }
            catch (Exception ex)
            {
                Log.Warn(@$"[7z] Couldn't delete previous file: {archive.FullName}: {ex.Message}");
            }
        }
        var compressor = new SevenZip.SevenZipCompressor()
        {
            ArchiveFormat = SevenZip.OutArchiveFormat.SevenZip,
            CompressionLevel = SevenZip.CompressionLevel.Normal
        };

        compressor.CompressFiles(archive.FullName, nonNullFiles);
        // FileInfo caches Exists and Length from earlier, so without Refresh the check below would
        // see stale state.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"[7z] Couldn't create archive {archive}, file does not exist after compression");
        }
        else
        {
            Log.Info(@$"[7z] Created archive: {archive}, size: {archive.Length}");
        }
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        EnsureNativeModuleIsLoaded();
        if (arguments == null)
        {
            throw new ArgumentNullException("Archive arguments");
        }

        Log.Info($"[7z] Extracting archive with arguments: {arguments}");
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"[7z] Creating output directory: {arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }
            
        // Disposing the extractor releases its hold on the archive file before the output is
        // listed.
        using (var extractor = new SevenZip.SevenZipExtractor(arguments.Archive.FullName))
        {
            extractor.ExtractArchive(arguments.OutputDirectory.FullName);
        }

        // EnumerateFiles lists only top-level files, so content extracted into subfolders does not
        // appear here.
        Log.Info($"[7z] Extraction done, output directory items:\n{arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings(",\n")}");
    }

    /// <summary>
    /// With the default NoCompression the level maps to SevenZip None, so files are stored without
    /// compression.
    /// </summary>
    public void CreateFromDirectory(DirectoryInfo sourceDirectory, FileInfo archive, CompressionLevel compressionLevel = CompressionLevel.NoCompression)
    {
        EnsureNativeModuleIsLoaded();
        Log.Info($"[7z] Compressing directory: {sourceDirectory.FullName} -> {archive.FullName}");
        if (!sourceDirectory.Exists)
        {
            throw new DirectoryNotFoundException($"Source directory doesn't exist: {sourceDirectory.FullName}");
        }
        if (archive.Exists)
        {
            try
            {
                archive.Delete();
            }
            catch (Exception ex)
            {
                Log.Warn($"[7z] Failed to delete file: {archive.FullName}, reason: {ex.Message}");
            }
        }
        // Directory is null only for a path with no parent, such as a drive root.
        var zipDirectory = archive.Directory;
        if (zipDirectory == null)
        {
            throw new ArgumentException("Argument is not a valid zip archive name: " + archive.FullName, nameof(archive));
        }
        // The target folder is created so the compressor can write the archive into a new
        // location.
        if (!zipDirectory.Exists)
        {
            zipDirectory.Create();
        }

        var compressor = new SevenZip.SevenZipCompressor()
        {
            ArchiveFormat = SevenZip.OutArchiveFormat.SevenZip,
            CompressionLevel = GetCompressionLevel(compressionLevel)
        };
        compressor.CompressDirectory(sourceDirectory.FullName, archive.FullName);
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException(@"[7z] Couldn't create archive: " + archive.FullName);
        }
        else
        {
            Log.Info(@$"[7z] Created archive: {archive.FullName}, size: {archive.Length}");
        }
    }

    /// <summary>
    /// Maps System.IO.Compression levels onto SevenZip levels; any unlisted value falls back to
    /// Normal.
    /// </summary>
    private static SevenZip.CompressionLevel GetCompressionLevel(CompressionLevel compressionLevel)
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

    private static void EnsureNativeModuleIsLoaded()
    {
        // Double-checked locking: this fast path skips the lock once loaded, and the second check
        // inside stops two threads from both loading.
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
            // Checked before LoadLibrary so a missing file gives a FileNotFoundException naming
            // the path.
            if (!File.Exists(LibraryPath))
            {
                var errorMessage = "7z.dll wasn't found at " + LibraryPath;
                Log.Error(errorMessage);
                throw new FileNotFoundException(errorMessage, LibraryPath);
            }
            LibraryHandle = Kernel32.LoadLibrary(LibraryPath);
            if (LibraryHandle == null || LibraryHandle.IsInvalid)
            {
                // Read straight after the failed LoadLibrary so no later call replaces the error
                // code.
                var error = Kernel32.GetLastError();
                string errorMessage;
                errorMessage = $"Failed to load 7z.dll module at path: {LibraryPath}, win32 error: {error}";
                Log.Error(errorMessage);
                throw new Win32Exception(error, errorMessage);
            }
            // Makes the SevenZip wrapper use the same DLL file that was just loaded.
            SevenZip.SevenZipBase.SetLibraryPath(LibraryPath);
            Log.Info($"7z.dll module was successfully loaded from path: {LibraryPath}, handle: {LibraryHandle.DangerousGetHandle().ToHexadecimal()}");
        }
    }
    
    [PublicAPI]
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsLibraryLoaded()
    {
        if (LibraryHandle == null)
        {
            return false;
        }
        // An invalid handle is reported as an error rather than reloaded, so every entry point
        // throws from then on.
        if (LibraryHandle.IsInvalid)
        {
            throw new InvalidOperationException("native module has been unloaded");
        }
        return true;
    }
}
