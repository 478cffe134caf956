/*
 * Wraps the 7-Zip native library to create 7z archives from a file list or a whole directory and
 * to extract archives into a folder. Every public operation first calls SetupNativeLibrary, which
 * loads the x64 7z.dll once per process under a lock and points the SevenZip library at it. The
 * handle is kept in a static field shared by all instances, and IsLibraryLoaded reads it to decide
 * whether loading is still needed. Each create operation deletes any existing archive, compresses,
 * then refreshes the FileInfo to confirm the output was written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using SevenZip;

namespace TordaLor.Services
{
    internal sealed class SevenZipService : ISevenZipWrapper
    {
        private static readonly IFluentLog Log;

        private static readonly string NativeLibraryFilePath;
        private static readonly object Lock;

        private static Kernel32.SafeLibraryHandle libraryHandle;

        static SevenZipService()
        {
            Log = typeof(SevenZipService).PrepareLogger();
            // The DLL path below is fixed to the x64 folder, so 32-bit processes are refused here;
            // an exception in a static constructor leaves the type unusable for the rest of the
            // process.
            if (IntPtr.Size != 8)
            {
                throw new PlatformNotSupportedException("This SevenZip wrapper works only on 64-bit OS");
            }

            Lock = new object();

            NativeLibraryFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "x64", "7z.dll");;
        }

        /// <summary>
        /// Loading in the constructor makes a missing or unloadable DLL fail when the service is
        /// created rather than on first use.
        /// </summary>
        public SevenZipService()
        {
            SetupNativeLibrary();
        }

        public void CreateArchive(FileInfo nodeLauncherZip, IReadOnlyList<FileInfo> filesToCompress)
        {
            SetupNativeLibrary();
            
            if (nodeLauncherZip == null)
            {
                throw new ArgumentNullException(nameof(nodeLauncherZip));
            }

            if (filesToCompress == null)
            {
                throw new ArgumentNullException(nameof(filesToCompress));
            }

            var filesToCompressStr = filesToCompress.Select(x => x != null ? $"{x.Name} ({x.Length}b)" : "null").JoinStrings(", ");
            Log.Info($"Creating 7z archive {nodeLauncherZip}, content - {filesToCompressStr}");

            // Null entries are dropped and paths are deduplicated case-insensitively, so the count
            // differs from the input whenever a null or a repeat was removed; for example, three
            // inputs where two differ only in case give two paths.
            var existingFilesToCompress = filesToCompress.Where(x => x != null).Select(x => x.FullName).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            if (existingFilesToCompress.Length != filesToCompress.Count)
            {
                var existingFilesToCompress2 = filesToCompress.Select(x => x?.FullName).JoinStrings(", ");
                Log.Warn($"Duplicates found, new files list - {existingFilesToCompress2}");
            }

            // Failure to delete only logs a warning, and compression still goes ahead against the
            // existing path.
            if (nodeLauncherZip.Exists)
            {
                try
                {
                    nodeLauncherZip.Delete();
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to remove archive {nodeLauncherZip.FullName}: {ex.Message}");
                }
            }

            var compressor = new SevenZipCompressor
            {
                ArchiveFormat = OutArchiveFormat.SevenZip,
                CompressionLevel = CompressionLevel.Normal
            };
            compressor.CompressFiles(nodeLauncherZip.FullName, existingFilesToCompress);
            // FileInfo caches its state, so without Refresh the Exists and Length checks below
            // would still show the values from before compression.
            nodeLauncherZip.Refresh();
            if (!nodeLauncherZip.Exists)
            {
                throw new FileNotFoundException($"Failed to create .zip archive at path {nodeLauncherZip}");
            }

            Log.Info($"Archive created - {nodeLauncherZip} ({nodeLauncherZip.Length} bytes)");
        }

        public void ExtractArchive(FileInfo archiveFile, DirectoryInfo workingDirectory)
        {
            ExtractArchive(new SevenZipExtractArguments(archiveFile, workingDirectory));
        }

        public void ExtractArchive(SevenZipExtractArguments args)
        {
            SetupNativeLibrary();

            if (args == default)
            {
                throw new ArgumentNullException(nameof(args));
            }

            Log.Info($"Extracting archive: {args}");
                
            // The target folder is created before extraction, so callers may pass a directory that
            // does not exist yet.
            if (!args.OutputDirectory.Exists)
            {
                Log.Info($"Creating output directory {args.OutputDirectory}");
                args.OutputDirectory.Create();
            }

            // Disposing the extractor at the end of the block releases its hold on the archive
            // file before the results are listed.
            using (var sevenZipExtractor = new SevenZipExtractor(args.Archive.FullName))
            {
                sevenZipExtractor.ExtractArchive(args.OutputDirectory.FullName);
            }
            
            // EnumerateFiles lists only the top level of the output directory, so files extracted
            // into subfolders are not named in this log line.
            Log.Info($"Extracted files: {args.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings(", ")}");
        }

        public void CreateFromDirectory(DirectoryInfo sourceDirectory, FileInfo archive, System.IO.Compression.CompressionLevel compressionLevel = System.IO.Compression.CompressionLevel.NoCompression)
        {
            SetupNativeLibrary();

            Log.Info($"Creating archive of directory: {sourceDirectory.FullName} -> {archive.FullName}");
            if (!sourceDirectory.Exists)
            {
                throw new DirectoryNotFoundException($"Failed to create archive, source directory does not exist: {sourceDirectory.FullName}");
            }

            if (archive.Exists)
            {
                try
                {
                    archive.Delete();
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to remove archive {archive.FullName}: {ex.Message}");
                }
            }

            // Directory is null when the archive path has no parent folder, for example a drive
            // root.
            var outputDirectory = archive.Directory;
            if (outputDirectory == null)
            {
                throw new ArgumentException($"Failed to get Directory of output archive {archive.FullName}", nameof(archive));
            }
            if (!outputDirectory.Exists)
            {
                outputDirectory.Create();
            }
            
            SevenZipCompressor compressor = new SevenZipCompressor
            {
                ArchiveFormat = OutArchiveFormat.SevenZip,
                CompressionLevel = ConvertCompressionLevel(compressionLevel)
            };

            compressor.CompressDirectory(sourceDirectory.FullName, archive.FullName);
            archive.Refresh();
            if (!archive.Exists)
            {
                throw new FileNotFoundException($"Archive was not created: {archive.FullName}");
            }

            Log.Info($"Archive created: {archive.FullName} ({archive.Length} bytes)");
        }

        /// <summary>
        /// Maps the framework compression levels onto 7-Zip levels; NoCompression gives None and
        /// SmallestSize gives Ultra, and any value not listed falls back to Normal.
        /// </summary>
        private static CompressionLevel ConvertCompressionLevel(System.IO.Compression.CompressionLevel input)
        {
            switch (input)
            {
                case System.IO.Compression.CompressionLevel.NoCompression:
                    return CompressionLevel.None;
                case System.IO.Compression.CompressionLevel.SmallestSize:
                    return CompressionLevel.Ultra;
                case System.IO.Compression.CompressionLevel.Fastest:
                    return CompressionLevel.Fast;
                case System.IO.Compression.CompressionLevel.Optimal:
                    return CompressionLevel.Normal;
                default:
                    return CompressionLevel.Normal;
            }
        }

        /// <summary>
        /// Double-checked locking: the first check skips the lock once the library is loaded, and
        /// the second check inside the lock stops a thread that was waiting on the lock from
        /// loading the DLL again after another thread has finished.
        /// </summary>
        private static void SetupNativeLibrary()
        {
            if (IsLibraryLoaded())
            {
                return;
            }
            
            lock (Lock)
            {
                if (IsLibraryLoaded())
                {
                    return;
                }

                if (!File.Exists(NativeLibraryFilePath))
                {
                    var fileNotFoundMessage = $"Failed to find SevenZip native library file, path: {NativeLibraryFilePath}";
                    Log.Error(fileNotFoundMessage);
                    throw new FileNotFoundException(fileNotFoundMessage, NativeLibraryFilePath);
                }

                // The returned handle stays in the static field, so the module stays loaded for
                // later calls and IsLibraryLoaded reports it as loaded.
                libraryHandle = Kernel32.LoadLibrary(NativeLibraryFilePath);
                if (libraryHandle == null || libraryHandle.IsInvalid)
                {
                    // GetLastError is read right after LoadLibrary, before logging, so the Win32
                    // code in the exception comes from the failed load.
                    var status = Kernel32.GetLastError();
                    var message = $"Failed to load SevenZip library at path {NativeLibraryFilePath}";
                    Log.Error(message);
                    throw new Win32Exception(status, message);
                }
                
                // Tells the SevenZip library to use this DLL file for its own native calls.
                SevenZipBase.SetLibraryPath(NativeLibraryFilePath);
                
                Log.Info($"Successfully loaded SevenZip native library at file {NativeLibraryFilePath}, handle - {libraryHandle.DangerousGetHandle().ToHexadecimal()}");
            }
        }
        
        /// <summary>
        /// Returns false only while no load has been attempted or succeeded; a handle that has
        /// become invalid throws instead of triggering a reload.
        /// </summary>
        internal static bool IsLibraryLoaded()
        {
            if (libraryHandle == null)
            {
                return false;
            }
            
            if (libraryHandle.IsInvalid)
            {
                throw new InvalidOperationException("Library handle was made invalid before the managed SevenZip wrapper was disposed");
            }

            return true;
        }
    }
}
