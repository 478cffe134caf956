/*
 * Wraps the SevenZip library to build 7z archives from a file list or a directory and to extract
 * them. Each public method first calls LoadMSU, which loads the native 7z.dll once per process and
 * points SevenZip at it. The load state lives in static fields shared by all instances, behind a
 * lock. After compressing, the methods refresh the destination FileInfo and throw if no archive
 * file appeared, so callers get an exception rather than a missing file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using SevenZipCompressionLevel = SevenZip.CompressionLevel;
using SevenZipCompressor = SevenZip.SevenZipCompressor;
using SevenZipExtractor = SevenZip.SevenZipExtractor;
using SevenZipOutArchiveFormat = SevenZip.OutArchiveFormat;

namespace TordaLor.Services
{
    /// <summary>
    /// The type initializer rejects non-64-bit processes, so the first use of this class in a
    /// 32-bit process fails with a TypeInitializationException.
    /// </summary>
    internal sealed class SevenZipWrapper : ISevenZipWrapper
    {
        private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();
        /// <summary>
        /// Fixed location of the native library under the application base directory, in its x64
        /// subfolder; it is used both to load the library and as the SevenZip library path.
        /// </summary>
        private static readonly string Pattern = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "x64", "7z.dll");
        private static readonly object Sync = new();
        /// <summary>
        /// Null until LoadMSU stores the result of LoadLibrary; it is static, so one handle serves
        /// every instance for the life of the process.
        /// </summary>
        private static Kernel32.SafeLibraryHandle? LibraryHandle;

        static SevenZipWrapper()
        {
            // IntPtr.Size is 8 only in a 64-bit process, matching the x64 library in Pattern.
            if (IntPtr.Size != 8)
            {
                throw new PlatformNotSupportedException("Only x64 architecture is supported");
            }
        }

        public SevenZipWrapper()
        {
            // Loading here makes construction itself fail when 7z.dll is missing or cannot be
            // loaded.
            LoadMSU();
        }
        
        public void CreateArchive(FileInfo workingArchive, IReadOnlyList<FileInfo> files)
        {
            LoadMSU();

            if (workingArchive == null)
            {
                throw new ArgumentNullException(nameof(workingArchive));
            }
            if (files == null)
            {
                throw new ArgumentNullException(nameof(files));
            }

            var filesString = files.Select(x => x != null ? $"{x.Name} ({x.Length}b)" : "null").JoinStrings(" ");
            Log.Info($"Compressing: [{workingArchive}]\n{filesString}");

            // Drops nulls and collapses paths that differ only in letter case. For example,
            // entries a.txt, A.TXT and null give one path, not three, so the count check below
            // logs a warning.
            var validPaths = files.Where(x => x != null).Select(x => x.FullName).Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();
            if (validPaths.Length != files.Count)
            {
                var invalidPaths = files.Select(x => x?.FullName).JoinStrings(" ");
                Log.Warn("Some input paths were invalid.\nFull paths: " + invalidPaths);
            }

            // A failed delete is only logged; the compressor then runs against the file that is
            // still there.
            if (workingArchive.Exists)
            {
                try
                {
                    workingArchive.Delete();
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to remove existing destination archive [{workingArchive.FullName}], e: {ex.Message}");
                }
            }
            
            var sevenZipCompressor = new SevenZipCompressor
            {
                ArchiveFormat = SevenZipOutArchiveFormat.SevenZip,
                CompressionLevel = SevenZipCompressionLevel.Normal
            };
            sevenZipCompressor.CompressFiles(workingArchive.FullName, validPaths);
            // FileInfo caches Exists and Length, so Refresh is needed before the check below can
            // see the file the compressor wrote.
            workingArchive.Refresh();
            if (!workingArchive.Exists)
            {
                throw new FileNotFoundException($"Failed to create archive {workingArchive} - file not found after compression");
            }
            Log.Info($"Archive {workingArchive} created ({workingArchive.Length} bytes)");
        }

        public void ExtractArchive(FileInfo workingArchive, DirectoryInfo path)
        {
            ExtractArchive(new SevenZipExtractArguments(workingArchive, path));
        }
        
        /// <summary>
        /// The FileInfo/DirectoryInfo overload delegates here by wrapping its arguments in
        /// SevenZipExtractArguments.
        /// </summary>
        public void ExtractArchive(SevenZipExtractArguments workingArchive)
        {
            LoadMSU();
            
            if (workingArchive == null)
            {
                throw new ArgumentNullException(nameof(workingArchive));
            }
            
            Log.Info($"Extracting {workingArchive}");
            if (!workingArchive.OutputDirectory.Exists)
            {
                Log.Info($"Creating base directory {workingArchive.OutputDirectory}");
                workingArchive.OutputDirectory.Create();
            }
            
            // Disposing the extractor at the end of the block releases the archive before the
            // output listing below runs.
            using (var extractor = new SevenZipExtractor(workingArchive.Archive.FullName))
            {
                extractor.ExtractArchive(workingArchive.OutputDirectory.FullName);
            }

            // EnumerateFiles with no arguments lists only files directly in the output directory,
            // so files extracted into subfolders are not named in this log line.
            Log.Info("Extraction complete: " + workingArchive.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings(", "));
        }

        /// <summary>
        /// The default level NoCompression maps to SevenZip's None, so the archive is stored
        /// without compression unless the caller asks for another level.
        /// </summary>
        public void CreateFromDirectory(DirectoryInfo sourceDirectory, FileInfo destinationFile, System.IO.Compression.CompressionLevel compressionLevel = System.IO.Compression.CompressionLevel.NoCompression)
        {
            LoadMSU();
            
            Log.Info($"Compressing {sourceDirectory.FullName} => {destinationFile.FullName}");
            if (!sourceDirectory.Exists)
            {
                throw new DirectoryNotFoundException($"Source directory does not exist: {sourceDirectory.FullName}");
            }
            
            if (destinationFile.Exists)
            {
                try
                {
                    destinationFile.Delete();
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to remove existing destination archive [{destinationFile.FullName}], e: {ex.Message}");
                }
            }
            
            // Directory is null for a path with no parent, such as a drive root; that case is
            // rejected before any parent directory is created.
            var destinationDirectory = destinationFile.Directory;
            if (destinationDirectory == null)
            {
                throw new ArgumentException($"Destination path does not have parent directory: {destinationFile.FullName}", nameof(destinationFile));
            }
            if (!destinationDirectory.Exists)
            {
                destinationDirectory.Create();
            }

            var sevenZipCompressor = new SevenZipCompressor
            {
                ArchiveFormat = SevenZipOutArchiveFormat.SevenZip,
                CompressionLevel = Map(compressionLevel)
            };
            sevenZipCompressor.CompressDirectory(sourceDirectory.FullName, destinationFile.FullName);
            destinationFile.Refresh();
            if (!destinationFile.Exists)
            {
                throw new FileNotFoundException($"Failed to create archive {destinationFile.FullName}");
            }
            Log.Info($"Compressed: {destinationFile.FullName} ({destinationFile.Length} bytes)");
        }

        /// <summary>
        /// Translates System.IO.Compression levels to SevenZip levels: NoCompression to None,
        /// Fastest to Fast, Optimal to Normal, SmallestSize to Ultra, and any other value to
        /// Normal.
        /// </summary>
        private static SevenZipCompressionLevel Map(CompressionLevel value)
        {
            switch (value)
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

        private static void LoadMSU()
        {
            // Unlocked first check so that calls after a successful load return without taking the
            // lock.
            if (IsLibraryLoaded())
            {
                return;
            }

            lock (Sync)
            {
                // Checked again inside the lock because another thread may have finished loading
                // while this one waited.
                if (IsLibraryLoaded())
                {
                    return;
                }

                if (!File.Exists(Pattern))
                {
                    var message = "The file was not found: " + Pattern;
                    Log.Error(message);
                    throw new FileNotFoundException(message, Pattern);
                }

                // The handle is stored before it is validated; once an invalid handle is stored,
                // later IsLibraryLoaded calls throw InvalidOperationException instead of
                // attempting another load.
                LibraryHandle = Kernel32.LoadLibrary(Pattern);
                if (LibraryHandle == null || LibraryHandle.IsInvalid)
                {
                    // Read right after LoadLibrary so that the error code belongs to the failed
                    // load.
                    var lastError = Kernel32.GetLastError();
                    var message = $"Failed to load library [status: {lastError}], file: {Pattern}";
                    Log.Error(message);
                    throw new Win32Exception(lastError, message);
                }

                // Called only after the native load succeeds, so SevenZip uses the same file that
                // was just loaded.
                SevenZip.SevenZipBase.SetLibraryPath(Pattern);
                Log.Info($"7zip MSU loaded: '{Pattern}', handle: {LibraryHandle.DangerousGetHandle().ToHexadecimal()}");
            }
        }
        
        /// <summary>
        /// Returns false only before any load attempt, true once a valid handle is stored, and
        /// throws if the stored handle is invalid.
        /// </summary>
        internal static bool IsLibraryLoaded()
        {
            if (LibraryHandle == null)
            {
                return false;
            }
            if (LibraryHandle.IsInvalid)
            {
                throw new InvalidOperationException($"{nameof(LibraryHandle)} is invalid");
            }

            return true;
        }
    }
}
