/*
 * Creates 7z archives from a list of files or from a whole directory and extracts archives into a
 * folder, using the SevenZipSharp library on top of the native 7z.dll in the x64 subfolder of the
 * application base directory. Every public method first calls InitializeLibrary, which loads the
 * DLL at most once per process into a shared static handle under a lock and then points
 * SevenZipCompressor at that path. Both creation methods delete any existing archive, compress,
 * then refresh the FileInfo and throw if no file was produced. The static constructor rejects
 * 32-bit processes, so the type cannot be used in one at all.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Media;
using DynamicData.Binding;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Microsoft.Win32.SafeHandles;
using ReactiveUI;
using SevenZip;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using CompressionLevel = System.IO.Compression.CompressionLevel;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();
    /// <summary>
    /// Resolved against the application base directory, not the current working directory, so the
    /// DLL must ship in the x64 subfolder next to the executable.
    /// </summary>
    private static readonly string SevenZipDllPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "x64", "7z.dll");
    /// <summary>
    /// Shared by all instances; stays null until the first successful load, and
    /// IsNativeLibraryLoaded reads it to decide whether loading is still needed.
    /// </summary>
    private static Kernel32.SafeLibraryHandle? sevenZipDll;
    private static readonly object SyncRoot = new();

    static SevenZipWrapper()
    {
        // An exception thrown from a static constructor reaches callers as a
        // TypeInitializationException on every later use of the type.
        if (Environment.Is64BitProcess == false)
        {
            throw new PlatformNotSupportedException("7z is not supported in 32-bit process");
        }
    }

    public SevenZipWrapper()
    {
        // Loading eagerly here makes a missing or unloadable DLL fail at construction rather than
        // at the first archive call.
        InitializeLibrary();
    }

    public void CreateArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        // The library is loaded before the argument checks, so a missing DLL is reported even when
        // the arguments are null.
        InitializeLibrary();
            
        if (archive == null)
        {
            throw new ArgumentNullException(nameof(archive));
        }
            
        if (files == null)
        {
            throw new ArgumentNullException(nameof(files));
        }

        // Null entries are rendered as "null" for the log; reading Length throws for a file that
        // does not exist, so a missing input fails here before any compression starts.
        var fileNames = files.Select(x => x == null ? "null" : $"{x.Name} ({x.Length}b)").JoinStrings(", ");
        Log.Info($"[SevenZepWrapper.CreateArchive] Creating file: {archive}, files: {fileNames}");

        {
            // Nulls are dropped and paths are compared ignoring case, so [C:\a.txt, C:\A.TXT,
            // null] gives one path against a count of 3 and triggers the warning below.
            var uniqueFiles = files
                .Where(x => x != null)
                .Select(x => x.FullName)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();

            if (uniqueFiles.Length != files.Count)
            {
                // The whole input list is logged, not only the entries that were dropped.
                var skippedFiles = files.Select(x => x?.FullName).JoinStrings(", ");
                Log.Warn($"[SevenZepWrapper.CreateArchive] Skipping duplicate files: {skippedFiles}");
            }
            
            // A failed delete is only logged, so compression then runs against the existing file.
            if (archive.Exists)
            {
                try
                {
                    archive.Delete();
                }
                catch (Exception ex)
                {
                    Log.Warn($"[SevenZepWrapper.CreateArchive] Failed to delete file {archive.FullName}: {ex.Message}");
                }
            }
                
            var compressor = new SevenZip.SevenZipCompressor
            {
                ArchiveFormat = OutArchiveFormat.SevenZip,
                CompressionLevel = SevenZip.CompressionLevel.Normal
            };
            compressor.CompressFiles(archive.FullName, uniqueFiles);
        }

        // FileInfo caches Exists and Length; without Refresh both would still describe the state
        // before compression.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Failed to create archive: {archive}") ;
        }
            
        Log.Info($"[SevenZepWrapper.CreateArchive] Finished creating archive {archive}, size: {archive.Length} b");
    }

    /// <summary>
    /// Wraps the two values in SevenZipExtractArguments and shares the overload below.
    /// </summary>
    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        var extractArguments = new SevenZipExtractArguments(archive, outputDirectory);
        ExtractArchive(extractArguments);
    }

    public void ExtractArchive(SevenZipExtractArguments extractArguments)
    {
        InitializeLibrary();
            
        if (extractArguments == null)
        {
            throw new ArgumentNullException(nameof(extractArguments));
        }
            
        Log.Info($"[SevenZepWrapper.ExtractArchive] Extracting file: {extractArguments}");
        // The output directory is created when missing so extraction has a target folder.
        if (!extractArguments.OutputDirectory.Exists)
        {
            Log.Info($"[SevenZepWrapper.ExtractArchive] Creating directory {extractArguments.OutputDirectory}");
            extractArguments.OutputDirectory.Create();
        }
        using (var zipArchive = new SevenZip.SevenZipExtractor(extractArguments.Archive.FullName))
        {
            zipArchive.ExtractArchive(extractArguments.OutputDirectory.FullName);
        }
        // EnumerateFiles lists only the top level of the output directory, so entries extracted
        // into subfolders do not appear in this log line.
        Log.Info($"[SevenZepWrapper.ExtractArchive] Archive entries:\n\t{extractArguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\n\t")}");
    }

    /// <summary>
    /// With the default NoCompression the level maps to SevenZip None, so files are stored without
    /// compression.
    /// </summary>
    public void CreateFromDirectory(
        DirectoryInfo sourceDirectory, 
        FileInfo archive, 
        CompressionLevel compressionLevel = CompressionLevel.NoCompression)
    {
        InitializeLibrary();
            
        Log.Info($"[SevenZepWrapper.CreateFromDirectory] Creating archive from {sourceDirectory.FullName} => {archive.FullName}");

        if (!sourceDirectory.Exists)
        {
            throw new DirectoryNotFoundException("Directory to compress does not exist: " + sourceDirectory.FullName);
        }
            
        if (archive.Exists)
        {
            try
            {
                archive.Delete();
            }
            catch (Exception ex)
            {
                Log.Warn($"[SevenZepWrapper.CreateArchive] Failed to delete file {archive.FullName}: {ex.Message}");
            }
        }

        // Directory is null only when the path has no parent, such as a drive root.
        var archiveFolder = archive.Directory;
        if (archiveFolder == null)
        {
            throw new ArgumentException($"Failed to resolve directory of archive file: {archive.FullName}", nameof(archive));
        }

        // Unlike CreateArchive, this method creates the archive's parent folder when it is
        // missing.
        if (!archiveFolder.Exists)
        {
            archiveFolder.Create();
        }

        var compressor = new SevenZip.SevenZipCompressor
        {
            ArchiveFormat = OutArchiveFormat.SevenZip,
            CompressionLevel = MapCompressionLevel(compressionLevel)
        };
        compressor.CompressDirectory(sourceDirectory.FullName, archive.FullName);
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Archive wasn't created {archive.FullName}");
        }
        Log.Info($"[SevenZepWrapper.CreateFromDirectory] Finished creating archive {archive.FullName}, size: {archive.Length} b");
    }

    /// <summary>
    /// Maps the System.IO.Compression levels onto SevenZip levels, e.g. SmallestSize gives Ultra;
    /// any value not listed falls back to Normal.
    /// </summary>
    private static SevenZip.CompressionLevel MapCompressionLevel(CompressionLevel value)
    {
        switch (value)
        {
            case CompressionLevel.Optimal:
                return SevenZip.CompressionLevel.Normal;
            case CompressionLevel.NoCompression:
                return SevenZip.CompressionLevel.None;
            case CompressionLevel.Fastest:
                return SevenZip.CompressionLevel.Fast;
            case CompressionLevel.SmallestSize:
                return SevenZip.CompressionLevel.Ultra;
            default:
                return SevenZip.CompressionLevel.Normal;
        }
    }

    private static void InitializeLibrary()
    {
        // Checks without the lock first so calls after the first load do not contend on SyncRoot.
        if (IsNativeLibraryLoaded())
        {
            return;
        }
        
        lock (SyncRoot)
        {
            // Checked again inside the lock because another thread may have finished loading while
            // this one waited.
            if (IsNativeLibraryLoaded())
            {
                return;
            }

            var sevenZipDllPath = SevenZipDllPath;
            // Checking first gives a clear FileNotFoundException with the path instead of a bare
            // Win32 error code from LoadLibrary.
            if (!File.Exists(sevenZipDllPath))
            {
                var error = $"Failed to resolve path to 7z.dll: {sevenZipDllPath}";
                Log.Error(error);
                throw new FileNotFoundException(error, sevenZipDllPath);
            }

            sevenZipDll = Kernel32.LoadLibrary(sevenZipDllPath);
            if (sevenZipDll is null || sevenZipDll.IsInvalid)
            {
                // GetLastError is read right after LoadLibrary, before the logging call that could
                // overwrite the thread's last error.
                var errorCode = Kernel32.GetLastError();
                var messageString = $"Failed to load library {sevenZipDllPath}. Error code {errorCode}";
                Log.Error(messageString);
                throw new PInvoke.Win32Exception(errorCode, messageString);
            }

            // The path is handed to SevenZipSharp only after LoadLibrary succeeded, so it is never
            // set for a file that failed to load.
            SevenZipCompressor.SetLibraryPath(sevenZipDllPath);
            Log.Info($"7z.dll was loaded successfully, 7-z library path: {sevenZipDllPath}, 7-z library path address: {sevenZipDll.DangerousGetHandle().ToHexadecimal()}");
        }
    }

    /// <summary>
    /// Returns false before any load and true while the handle is valid; an invalid handle throws
    /// instead of returning false, so InitializeLibrary does not try a second load.
    /// </summary>
    internal static bool IsNativeLibraryLoaded()
    {
        if (sevenZipDll is null)
        {
            return false;
        }
        if (sevenZipDll.IsInvalid)
        {
            throw new InvalidOperationException($"7z.dll was loaded into the process, but handle became invalid");
        }

        return true;
    }
}
