/*
 * Creates 7z archives from a list of files or from a whole directory, and extracts archives into a
 * folder, through the SevenZipSharp compressor and extractor. The native 7z.x64.dll is loaded once
 * per process under a lock, and its path is then handed to SevenZipBase. Every public entry point
 * calls EnsureLibraryLoaded before it builds a compressor or extractor. Creation deletes any
 * existing destination, compresses, refreshes the FileInfo and throws if no archive appeared.
 * Extraction creates the output folder when it is absent and logs the top-level files found there
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using SevenZip;

namespace TordaLor.Services
{
    internal sealed class SevenZipWrapper : ISevenZipWrapper
    {
        private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();

        /// <summary>
        /// The path is resolved against the application base directory, and only the x64 build is
        /// looked for, which matches the pointer-size check in the static constructor.
        /// </summary>
        private static readonly string LibraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resources\SevenZip", "7z.x64.dll");
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Stays null until the first load attempt, and after that it is never reset or freed here.
        /// A failed load leaves an invalid handle stored in it.
        /// </summary>
        private static Kernel32.SafeLibraryHandle Handle;

        static SevenZipWrapper()
        {
            // An IntPtr.Size of 8 means a 64-bit process. Throwing in a static constructor makes
            // every later use of this type fail with a TypeInitializationException.
            if (IntPtr.Size != 8)
            {
                throw new PlatformNotSupportedException("Only x64 OS is supported for 7z library files");
            }
        }

        public SevenZipWrapper()
        {
            EnsureLibraryLoaded();
        }

        public void CreateArchive(FileInfo destination, IReadOnlyList<FileInfo> files)
        {
            EnsureLibraryLoaded();

            if (destination == null)
            {
                throw new ArgumentNullException(nameof(destination));
            }
            
            if (files == null)
            {
                throw new ArgumentNullException(nameof(files));
            }
            
            // Null entries are written into the log as the literal "null" so that the input count
            // is still visible.
            var filesInput = files.Select(x => x != null ? $"{x.Name} ({x.Length}b)" : "null").JoinStrings(", ");
            Log.Info($"Creating archive {destination}\nfiles: {filesInput}");
            // Nulls are dropped and duplicate full paths are merged without regard to case. For
            // example, a.txt, A.TXT and null give one path, so the count of 1 against 3 inputs
            // triggers the warning below.
            var filesArray = files.Where(x => x != null).Select(x => x.FullName).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            if (filesArray.Length != files.Count)
            {
                // The warning lists every input path, not just the ones that were dropped.
                var invalidFiles = files.Select(x => x?.FullName).JoinStrings(", ");
                Log.Warn("Ignored files" + invalidFiles);
            }
            // A failed delete is only logged, and compression still goes on to the existing file.
            if (destination.Exists)
            {
                try
                {
                    destination.Delete();
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to delete destination archive {destination.FullName}: {ex.Message}");
                }
            }
            // The level is fixed at Normal here, while CreateFromDirectory lets the caller choose
            // it.
            var compressor = new SevenZipCompressor
            {
                ArchiveFormat = OutArchiveFormat.SevenZip,
                CompressionLevel = SevenZip.CompressionLevel.Normal,
            };
            compressor.CompressFiles(destination.FullName, filesArray);
            // FileInfo caches Exists and Length from when it was built, so it must be refreshed
            // before the check below.
            destination.Refresh();
            if (!destination.Exists)
            {
                throw new FileNotFoundException($"Failed to create archive {destination} - file not found");
            }
            else
            {
                Log.Info($"Archive created {destination}, size: {destination.Length} bytes");
            }
        }
        
        public void ExtractArchive(FileInfo destination, DirectoryInfo extractedAt)
        {
            ExtractArchive(new SevenZipExtractArguments(destination, extractedAt));
        }

        public void ExtractArchive(SevenZipExtractArguments args)
        {
            EnsureLibraryLoaded();
            
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }
            Log.Info($"[extract] Extracting archive: {args}");
            // DirectoryInfo.Create also creates any missing parent folders.
            if (!args.OutputDirectory.Exists)
            {
                Log.Info($"Creating output directory {args.OutputDirectory}");
                args.OutputDirectory.Create();
            }
            // Disposing the extractor releases its hold on the archive file before the output
            // folder is listed.
            using (var extractor = new SevenZipExtractor(args.Archive.FullName))
            {
                extractor.ExtractArchive(args.OutputDirectory.FullName);
            }
            
            // EnumerateFiles lists only the top level, so files extracted into subfolders are not
            // logged.
            Log.Info("[extract] Extracted files:\n" + args.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\n"));
        }

        /// <summary>
        /// With the default of NoCompression, files are stored with SevenZip level None.
        /// </summary>
        public void CreateFromDirectory(DirectoryInfo directory, FileInfo destination, System.IO.Compression.CompressionLevel compressionLevel = System.IO.Compression.CompressionLevel.NoCompression)
        {
            EnsureLibraryLoaded();
            
            Log.Info($"[compress] Creating archive from directory\ndirectory: {directory.FullName}\ndestination:{destination.FullName}");
            
            if (!directory.Exists)
            {
                throw new DirectoryNotFoundException($"Source directory does not exist: {directory.FullName}");
            }
            
            if (destination.Exists)
            {
                try
                {
                    destination.Delete();
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to delete destination archive {destination.FullName}: {ex.Message}");
                }
            }
            
            // Directory is null for a path with no parent, such as a drive root. A missing parent
            // folder is created so that the compressor can write the file.
            var destinationDirectory = destination.Directory;
            if (destinationDirectory == null)
            {
                throw new ArgumentException("Can't detect parent directory:" + destination.FullName, nameof(destination));
            }
            if (!destinationDirectory.Exists)
            {
                destinationDirectory.Create();
            }
            var compressor = new SevenZipCompressor
            {
                ArchiveFormat = OutArchiveFormat.SevenZip,
                CompressionLevel = ConvertToSevenZipLevel(compressionLevel),
            };
            compressor.CompressDirectory(directory.FullName, destination.FullName);
            destination.Refresh();
            if (!destination.Exists)
            {
                throw new FileNotFoundException($"Failed to create archive - file not found: {destination.FullName}");
            }
            else
            {
                Log.Info($"[compress] Archive created {destination.FullName}, size: {destination.Length} bytes");
            }
        }

        /// <summary>
        /// Maps each framework level to a 7z level. Any other value, such as an undefined enum
        /// cast, falls back to Normal.
        /// </summary>
        private static SevenZip.CompressionLevel ConvertToSevenZipLevel(System.IO.Compression.CompressionLevel compressionLevel)
        {
            SevenZip.CompressionLevel sevenZipCompressionLevel;
            switch (compressionLevel)
            {
                case System.IO.Compression.CompressionLevel.NoCompression:
                    sevenZipCompressionLevel = SevenZip.CompressionLevel.None;
                    break;
                case System.IO.Compression.CompressionLevel.Fastest:
                    sevenZipCompressionLevel = SevenZip.CompressionLevel.Fast;
                    break;
                case System.IO.Compression.CompressionLevel.SmallestSize:
                    sevenZipCompressionLevel = SevenZip.CompressionLevel.Ultra;
                    break;
                case System.IO.Compression.CompressionLevel.Optimal:
                    sevenZipCompressionLevel = SevenZip.CompressionLevel.Normal;
                    break;
                default:
                    sevenZipCompressionLevel = SevenZip.CompressionLevel.Normal;
                    break;
            }

            return sevenZipCompressionLevel;
        }

        private static void EnsureLibraryLoaded()
        {
            // Double-checked locking: the fast path skips the lock once the handle is set, and the
            // second check inside the lock stops two racing threads from both loading the library.
            if (IsLibraryLoaded())
            {
                return;
            }
            
            lock (SyncRoot)
            {
                if (IsLibraryLoaded())
                {
                    return;
                }
                
                // A missing DLL is reported with its full path.
                if (!File.Exists(LibraryPath))
                {
                    var error = $"Expected library location doesn't exist: {LibraryPath}";
                    Log.Error(error);
                    throw new FileNotFoundException(error, LibraryPath);
                }

                // Loads the DLL into the process. SetLibraryPath below then tells SevenZipSharp
                // which file to use for its own native calls.
                Handle = Kernel32.LoadLibrary(LibraryPath);
                if (Handle == null || Handle.IsInvalid)
                {
                    // GetLastError is read straight after the failed call, before other calls can
                    // overwrite it.
                    var errorCode = Kernel32.GetLastError();
                    var errorText = $"Failed to load library from {LibraryPath}, error: {errorCode}";
                    Log.Error(errorText);
                    throw new Win32Exception(errorCode, errorText);
                }
                
                SevenZipBase.SetLibraryPath(LibraryPath);
                // The module handle is logged in hexadecimal.
                Log.Info($"7 zip library home: {LibraryPath} - successfully loaded {Handle.DangerousGetHandle().ToHexadecimal()}");
            }
        }

        internal static bool IsLibraryLoaded()
        {
            if (Handle == null)
            {
                return false;
            }
            
            // An invalid stored handle throws instead of returning false, so every later wrapper
            // call fails here instead of trying the load again.
            if (Handle.IsInvalid)
            {
                throw new InvalidOperationException("Invalid 7 zip library state");
            }
            
            return true;
        }
    }
}
