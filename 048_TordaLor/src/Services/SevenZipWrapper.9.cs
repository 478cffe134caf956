/*
 * Wraps a native 7-Zip library, through the SevenZip managed API, to create 7z archives from file
 * lists or whole directories and to extract archives into folders. The native library is loaded
 * once per process into shared static state under a lock. The constructor and every public
 * operation call Initialize before touching SevenZip types, so the first call pays the load cost
 * and later calls return at once. Each operation logs its inputs and result, and re-reads the
 * output from disk to confirm that it was written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using SevenZip;
using static PInvoke.Kernel32;

namespace TordaLor.Services
{
    internal sealed class SevenZipWrapper : ISevenZipWrapper
    {
        private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();
        /// <summary>
        /// Fixed once per process by the static constructor: the application base directory joined
        /// with two resource-provided segments.
        /// </summary>
        private static readonly string LibraryPath;
        private static readonly object LibraryLoadGate = new();

        /// <summary>
        /// Stays null until the first load attempt. After a failed load it keeps the invalid
        /// handle, so later IsLibraryLoaded calls throw instead of retrying.
        /// </summary>
        private static SafeLibraryHandle LibraryHandle;

        static SevenZipWrapper()
        {
            LibraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, global::StringResources.Lookup(20349), global::StringResources.Lookup(20321));

            // Refuses to run unless pointers are 8 bytes, meaning a 64-bit process. Because this
            // throws from a static constructor, every later use of the type fails with a
            // type-initialization error.
            if (IntPtr.Size != 8)
            {
                throw new PlatformNotSupportedException(global::StringResources.Lookup(20256));
            }
        }
        
        public SevenZipWrapper()
        {
            // Loading here makes a missing or unloadable library fail at construction rather than
            // at the first archive call.
            Initialize();
        }

        public void CreateArchive(FileInfo outputFileName, IReadOnlyList<FileInfo> filesToAdd)
        {
            Initialize();
            
            if (outputFileName == null) throw new ArgumentNullException(global::StringResources.Lookup(19521));
            if (filesToAdd == null) throw new ArgumentNullException(global::StringResources.Lookup(19510));

            // Builds a log summary of each entry's name and size. Null entries get a placeholder
            // instead of throwing.
            var na = filesToAdd.Select(x => x != null ? $"{x.Name}{global::StringResources.Lookup(19949)}{x.Length}{global::StringResources.Lookup(20345)}" : global::StringResources.Lookup(19950)).JoinStrings(global::StringResources.Lookup(19492));
            Log.Info($"{global::StringResources.Lookup(19471)}{outputFileName}{global::StringResources.Lookup(19707)}{na}");

            // Drops null entries and collapses paths that differ only by case. For example, three
            // entries "a.txt", "A.TXT" and null leave one path, so 1 != 3 triggers the warning
            // below.
            var files = filesToAdd.Where(x => x != null).Select(x => x.FullName).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            if (files.Length != filesToAdd.Count)
            {
                var d = filesToAdd.Select(x => x?.FullName).JoinStrings(global::StringResources.Lookup(19492));
                Log.Warn(global::StringResources.Lookup(19693) + d);
            }

            if (outputFileName.Exists)
            {
                try
                {
                    // A failed delete is only logged. Compression still proceeds against the
                    // existing file.
                    outputFileName.Delete();
                }
                catch (Exception e)
                {
                    Log.Warn(global::StringResources.Lookup(19659) + outputFileName.FullName + global::StringResources.Lookup(19620) + e.Message);
                }
            }
            
            var compressor = new SevenZipCompressor
            {
                ArchiveFormat = OutArchiveFormat.SevenZip,
                CompressionLevel = CompressionLevel.Normal
            };

            compressor.CompressFiles(outputFileName.FullName, files);

            // FileInfo caches Exists and Length from its first read, so it must be refreshed
            // before checking the new archive.
            outputFileName.Refresh();
            
            if (!outputFileName.Exists) throw new FileNotFoundException($"{global::StringResources.Lookup(19809)}{outputFileName}{global::StringResources.Lookup(19591)}");
            
            Log.Info($"{global::StringResources.Lookup(19783)}{outputFileName}{global::StringResources.Lookup(19758)}{outputFileName.Length}{global::StringResources.Lookup(19745)}");
        }

        public void ExtractArchive(FileInfo archiveFileName, DirectoryInfo outputDirectory)
        {
            // Bundles the pair into an arguments object so both overloads share one code path.
            ExtractArchive(new SevenZipExtractArguments(archiveFileName, outputDirectory));
        }
        
        public void ExtractArchive(SevenZipExtractArguments arguments)
        {
            Initialize();

            if (arguments == null) throw new ArgumentNullException(global::StringResources.Lookup(19158));
            Log.Info($"{global::StringResources.Lookup(19144)}{arguments}");

            // Missing output folders are created before extraction rather than left to the
            // extractor.
            if (!arguments.OutputDirectory.Exists)
            {
                Log.Info($"{global::StringResources.Lookup(19275)}{arguments.OutputDirectory}");
                arguments.OutputDirectory.Create();
            }
            // The using block disposes the extractor, releasing the archive file before the folder
            // is listed.
            using(var extractor = new SevenZipExtractor(arguments.Archive.FullName))
            {
                extractor.ExtractArchive(arguments.OutputDirectory.FullName);
            }
            
            // Lists only files directly in the output folder. EnumerateFiles without options does
            // not recurse, so nested extracted files are not logged.
            Log.Info($"{global::StringResources.Lookup(19446)}{arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name}{global::StringResources.Lookup(19046)}{x.Length}{global::StringResources.Lookup(19055)}").JoinStrings(global::StringResources.Lookup(18707))}");
        }

        public void CreateFromDirectory(DirectoryInfo sourceDirectory, FileInfo outputFileName, System.IO.Compression.CompressionLevel compressionLevel = System.IO.Compression.CompressionLevel.NoCompression)
        {
            Initialize();

            Log.Info($"{global::StringResources.Lookup(20583)}{sourceDirectory.FullName}{global::StringResources.Lookup(20630)}{outputFileName.FullName}");
            if (!sourceDirectory.Exists)
            {
                throw new DirectoryNotFoundException($"{global::StringResources.Lookup(20613)}{sourceDirectory.FullName}");
            }

            // As in CreateArchive, a stale output that cannot be deleted is only logged.
            if (outputFileName.Exists)
            {
                try { outputFileName.Delete(); } catch (Exception ex) { Log.Warn($"{global::StringResources.Lookup(22640)}{outputFileName.FullName}{global::StringResources.Lookup(22828)}{ex.Message}"); }
            }

            var outputDirectory = outputFileName.Directory;
            // Directory is null only when the output path has no parent, such as a bare root, so
            // there is no folder to create.
            if (outputDirectory == null) { throw new ArgumentException($"{global::StringResources.Lookup(22799)}{outputFileName.FullName}", global::StringResources.Lookup(24798));} 
            if (!outputDirectory.Exists)
            {
                outputDirectory.Create();
            }

            var compressor = new SevenZipCompressor
            {
                ArchiveFormat = OutArchiveFormat.SevenZip,
                CompressionLevel = GetCompressionLevel(compressionLevel),
            };

            compressor.CompressDirectory(sourceDirectory.FullName, outputFileName.FullName);
            // Refresh is needed so that Exists and Length reflect the file just written, not the
            // state captured before compression.
            outputFileName.Refresh();

            if (!outputFileName.Exists)
            {
                throw new FileNotFoundException($"{global::StringResources.Lookup(24711)}{outputFileName.FullName}");
            }

            Log.Info($"{global::StringResources.Lookup(24936)}{outputFileName.FullName}{global::StringResources.Lookup(24907)}{outputFileName.Length}{global::StringResources.Lookup(24895)}");
        }

        /// <summary>
        /// Maps BCL compression levels onto SevenZip levels. For example, the default NoCompression
        /// becomes None (store only), and SmallestSize becomes Ultra. Any value outside the four
        /// listed cases falls back to Normal.
        /// </summary>
        private static CompressionLevel GetCompressionLevel(System.IO.Compression.CompressionLevel compressionLevel)
        {
            switch (compressionLevel)
            {
                case System.IO.Compression.CompressionLevel.NoCompression:
                    return CompressionLevel.None;
                case System.IO.Compression.CompressionLevel.SmallestSize:
                    return CompressionLevel.Ultra;
                case System.IO.Compression.CompressionLevel.Optimal:
                    return CompressionLevel.Normal;
                case System.IO.Compression.CompressionLevel.Fastest:
                    return CompressionLevel.Fast;
                default:
                    return CompressionLevel.Normal;
            }
        }

        private static void Initialize()
        {
            // This unlocked check lets calls return without contention once the library is loaded.
            if (IsLibraryLoaded())
            {
                return;
            }

            lock (LibraryLoadGate)
            {
                // Re-checks inside the lock because another thread may have finished loading while
                // this one waited.
                if (IsLibraryLoaded())
                {
                    return; //fast exit for concurrent case
                }
                // Checks for the file first so a missing library produces a FileNotFoundException
                // carrying the path, rather than a Win32 error code.
                if (!File.Exists(LibraryPath))
                {
                    var error = global::StringResources.Lookup(27888) + LibraryPath;
                    Log.Error(error);
                    throw new FileNotFoundException(error, LibraryPath);
                }
                
                LibraryHandle = LoadLibrary(LibraryPath);
                if (LibraryHandle == null || LibraryHandle.IsInvalid)
                {
                    // Reads the Win32 error immediately after LoadLibrary, before any other call
                    // such as logging can overwrite it.
                    var errorCode = GetLastError();
                    var description = $"{global::StringResources.Lookup(27841)}{LibraryPath}{global::StringResources.Lookup(27857)}{errorCode}";

                    Log.Error(description);
                    throw new Win32Exception(errorCode, description);
                }
                else
                {
                    // Points the SevenZip library at the same file that was just loaded, so both
                    // use one native module.
                    SevenZipBase.SetLibraryPath(LibraryPath);
                    Log.Info(global::StringResources.Lookup(27817) + LibraryPath + global::StringResources.Lookup(27780) + LibraryHandle.DangerousGetHandle().ToHexadecimal());
                }
            }
        }

        internal static bool IsLibraryLoaded()
        {
            if (LibraryHandle == null)
            {
                return false;
            }
            // An invalid handle means an earlier load failed. Throwing here makes every later
            // Initialize call surface that failure instead of trying to load again.
            if (LibraryHandle.IsInvalid) throw new InvalidOperationException(global::StringResources.Lookup(27245));
                return true;
        }
    }
}
