/*
 * Creates 7z archives from a list of files or from a whole directory, and extracts archives,
 * through the SevenZip library, after loading the native 7z.dll from the Native folder under the
 * application base directory. Each public method first calls EnsureNativeLibraryLoaded, which
 * loads the library once per process into a static handle shared by all instances and guarded by
 * LoadLock. Both creation paths delete any existing target first, only logging a failed delete,
 * then compress, refresh the FileInfo and throw if no archive file appeared. The type refuses to
 * initialise in a 32-bit process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using SevenZip;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();
    private static readonly string NativeLibraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Native", "7z.dll");
    private static readonly object LoadLock = new();
    /// <summary>
    /// Null until EnsureNativeLibraryLoaded assigns it under LoadLock; IsNativeLibraryLoaded treats
    /// non-null as loaded.
    /// </summary>
    private static Kernel32.SafeLibraryHandle nativeLibraryHandle;

    static SevenZipWrapper()
    {
        // Throwing here makes the type unusable, so any later use of SevenZipWrapper surfaces a
        // TypeInitializationException wrapping this error.
        if (!Environment.Is64BitProcess)
        {
            throw new PlatformNotSupportedException("x64 mode expected");
        }
    }

    public SevenZipWrapper()
    {
        // Loading in the constructor makes a missing or unloadable native library fail when the
        // wrapper is built, not on the first archive call.
        EnsureNativeLibraryLoaded();
    }

    public void CreateArchive(FileInfo destinationArchiveFileName, IReadOnlyList<FileInfo> filesToAdd)
    {
        EnsureNativeLibraryLoaded();

        if (destinationArchiveFileName == null)
        {
            throw new ArgumentNullException("destinationArchiveFileName");
        }

        if (filesToAdd == null)
        {
            throw new ArgumentNullException("filesToAdd");
        }

        var filesDescription = filesToAdd.Select((FileInfo file) => file != null ? $"{file.Name} ({file.Length}b)" : "<NULL>unEx9Wm82R").JoinStrings("; ");
        Log.Info($"Creating archive {destinationArchiveFileName}, files: {filesDescription}");

        // Null entries are dropped and paths are de-duplicated ignoring case, so [C:\a.txt,
        // c:\A.TXT, null] becomes one name.
        var fileNames = (from file in filesToAdd
            where (file != null)
            select file.FullName).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();

        // In that example 1 name differs from 3 inputs, so a warning lists the raw entries; any
        // null or repeated path triggers it.
        if (fileNames.Length != filesToAdd.Count)
        {
            var value = filesToAdd.Select((FileInfo file) => file?.FullName).JoinStrings("; ");
            Log.Warn("Some entries are empty or repeated, resulting list:\r\n" + value);
        }

        // A failed delete is only logged, so the compressor still runs against the existing file.
        if (destinationArchiveFileName.Exists)
        {
            try
            {
                destinationArchiveFileName.Delete();
            }
            catch (Exception ex)
            {
                Log.Warn("Couldn't delete existing archive " + destinationArchiveFileName.FullName + ": " + ex.Message);
            }
        }

        new SevenZipCompressor
        {
            ArchiveFormat = OutArchiveFormat.SevenZip,
            CompressionLevel = CompressionLevel.Normal
        }.CompressFiles(destinationArchiveFileName.FullName, fileNames);

        // FileInfo caches its state, so without Refresh the Exists check below would still report
        // the state read before compression.
        destinationArchiveFileName.Refresh();
        if (!destinationArchiveFileName.Exists)
        {
            throw new FileNotFoundException($"Failed to create archive [{destinationArchiveFileName}]");
        }

        Log.Info($"Created archive {destinationArchiveFileName}, length: {destinationArchiveFileName.Length}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        // The file and directory are wrapped in a SevenZipExtractArguments so both overloads share
        // one extraction path.
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments options)
    {
        EnsureNativeLibraryLoaded();

        if (options == null)
        {
            throw new ArgumentNullException("options");
        }

        Log.Info($"Extracting archive: {options}");
        // The output directory is created when missing, so callers may pass a directory that does
        // not yet exist.
        if (!options.OutputDirectory.Exists)
        {
            Log.Info($"Creating output directory {options.OutputDirectory}");
            options.OutputDirectory.Create();
        }

        using (var sevenZipExtractor = new SevenZipExtractor(options.Archive.FullName))
        {
            sevenZipExtractor.ExtractArchive(options.OutputDirectory.FullName);
        }

        // Only files directly in the output directory are listed, including any that were there
        // before extraction; subfolder contents are not shown.
        Log.Info("Extracted archive: " + options.OutputDirectory.EnumerateFiles().Select((FileInfo file) => $"{file.Name} ({file.Length}b)").JoinStrings(", "));
    }

    public void CreateFromDirectory(DirectoryInfo sourceDirectory, FileInfo destinationArchive, System.IO.Compression.CompressionLevel compressionLevel = System.IO.Compression.CompressionLevel.NoCompression)
    {
        EnsureNativeLibraryLoaded();

        Log.Info("Creating archive: " + sourceDirectory.FullName + " => " + destinationArchive.FullName);
        if (!sourceDirectory.Exists)
        {
            throw new DirectoryNotFoundException("Source directory doesn't exists: " + sourceDirectory.FullName);
        }

        if (destinationArchive.Exists)
        {
            try
            {
                destinationArchive.Delete();
            }
            catch (Exception ex)
            {
                Log.Warn("Couldn't delete existing archive " + destinationArchive.FullName + ": " + ex.Message);
            }
        }

        // Directory is null when the destination path has no parent, which is rejected as an
        // invalid argument.
        var directory = destinationArchive.Directory;
        if (directory == null)
        {
            throw new ArgumentException("Invalid destination argument: " + destinationArchive.FullName, "destinationArchive");
        }

        // Creating the parent folder lets the compressor write the archive to a new location.
        if (!directory.Exists)
        {
            directory.Create();
        }

        new SevenZipCompressor
        {
            ArchiveFormat = OutArchiveFormat.SevenZip,
            CompressionLevel = ConvertCompressionLevel(compressionLevel)
        }.CompressDirectory(sourceDirectory.FullName, destinationArchive.FullName);

        destinationArchive.Refresh();
        if (!destinationArchive.Exists)
        {
            throw new FileNotFoundException("Failed to create archive @ " + destinationArchive.FullName);
        }

        Log.Info($"Created archive [{destinationArchive.FullName}], length: {destinationArchive.Length}");
    }

    /// <summary>
    /// Maps the System.IO.Compression levels onto SevenZip levels; for example SmallestSize becomes
    /// Ultra, and any value outside the four named cases falls back to Normal.
    /// </summary>
    private static SevenZip.CompressionLevel ConvertCompressionLevel(System.IO.Compression.CompressionLevel compressionLevel)
    {
        SevenZip.CompressionLevel result;
        switch (compressionLevel)
        {
            case System.IO.Compression.CompressionLevel.NoCompression:
                result = SevenZip.CompressionLevel.None;
                break;
            case System.IO.Compression.CompressionLevel.Optimal:
                result = SevenZip.CompressionLevel.Normal;
                break;
            case System.IO.Compression.CompressionLevel.SmallestSize:
                result = SevenZip.CompressionLevel.Ultra;
                break;
            case System.IO.Compression.CompressionLevel.Fastest:
                result = SevenZip.CompressionLevel.Fast;
                break;
            default:
                result = SevenZip.CompressionLevel.Normal;
                break;
        }

        return result;
    }

    private static void EnsureNativeLibraryLoaded()
    {
        // The first check runs without the lock so calls after loading return quickly.
        if (IsNativeLibraryLoaded())
        {
            return;
        }

        lock (LoadLock)
        {
            // Checked again inside the lock because another thread may have finished loading while
            // this one waited.
            if (IsNativeLibraryLoaded())
            {
                return;
            }

            // The file is checked first so a missing library gives a FileNotFoundException naming
            // the path, not a Win32 error.
            if (!File.Exists(NativeLibraryPath))
            {
                string text = "Failed to locate necessary library " + NativeLibraryPath;
                Log.Error(text);
                throw new FileNotFoundException(text, NativeLibraryPath);
            }

            nativeLibraryHandle = Kernel32.LoadLibrary(NativeLibraryPath);
            if (nativeLibraryHandle == null || nativeLibraryHandle.IsInvalid)
            {
                // The Win32 error code is read right after LoadLibrary fails and is put in both
                // the log entry and the thrown exception.
                Win32ErrorCode lastError = Kernel32.GetLastError();
                string text2 = "Failed to load library @ " + NativeLibraryPath + ", system error: " + lastError;
                Log.Error(text2);
                throw new PInvoke.Win32Exception(lastError, text2);
            }

            // SevenZipBase is pointed at the same path that was just loaded, so the SevenZip
            // classes use this copy of 7z.dll.
            SevenZipBase.SetLibraryPath(NativeLibraryPath);
            Log.Info("Loaded native library " + NativeLibraryPath + " @ 0x" + nativeLibraryHandle.DangerousGetHandle().ToHexadecimal());
        }
    }

    internal static bool IsNativeLibraryLoaded()
    {
        // A null handle means no load has been done yet, which sends EnsureNativeLibraryLoaded
        // into its locked load path.
        if (nativeLibraryHandle == null)
        {
            return false;
        }

        if (nativeLibraryHandle.IsInvalid)
        {
            throw new InvalidOperationException("Native library is not null and invalid");
        }

        return true;
    }
}
