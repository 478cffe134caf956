/*
 * Creates 7z archives from a list of files or from a whole directory, and extracts archives,
 * through a native 7-Zip library loaded from a path under the application's base directory. Each
 * public method first calls InitializeSevenZipLibrary, which loads that library at most once per
 * process under a lock and then points SevenZipCompressor at the same path. The loaded handle
 * lives in a static field, so every instance shares it. After compressing, both creation methods
 * refresh the output FileInfo and throw FileNotFoundException if no archive appeared, so callers
 * either get a file on disk or an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using SevenZip;
using CompressionLevel = System.IO.Compression.CompressionLevel;

namespace TordaLor.Services
{
    internal sealed class SevenZipWrapper : ISevenZipWrapper
    {
        private static readonly IFluentLog Log;
        /// <summary>
        /// Built once in the static constructor from the base directory and two message segments,
        /// and used both for LoadLibrary and for SevenZipCompressor.SetLibraryPath so both refer to
        /// the same file.
        /// </summary>
        private static readonly string LibraryPath;
        private static readonly object LibraryLock;

        /// <summary>
        /// Null until the first load attempt; IsLibraryLoaded treats null as not loaded.
        /// </summary>
        private static Kernel32.SafeLibraryHandle LibraryHandle;

        static SevenZipWrapper()
        {
            Log = typeof(SevenZipWrapper).PrepareLogger();

            LibraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Messages.yfglfrsbut(23533), Messages.yfglfrsbut(17428));
            LibraryLock = new();

            // Throwing here fails type initialization, so in a 32-bit process any later use of
            // this class raises TypeInitializationException.
            if (IntPtr.Size != 8)
            {
                throw new PlatformNotSupportedException(Messages.yfglfrsbut(17645));
            }
        }

        /// <summary>
        /// Loading eagerly makes a missing or unloadable library fail at construction instead of on
        /// the first archive call.
        /// </summary>
        public SevenZipWrapper()
        {
            InitializeSevenZipLibrary();
        }

        public void CreateArchive(FileInfo outputFile, IReadOnlyList<FileInfo> filesToInclude)
        {
            InitializeSevenZipLibrary();
            if (outputFile == null)
            {
                throw new ArgumentNullException(Messages.yfglfrsbut(17569));
            }
            if (filesToInclude == null)
            {
                throw new ArgumentNullException(Messages.yfglfrsbut(17598));
            }

            // Null entries get a placeholder in the summary, so the log still lists one item per
            // input position.
            var fileSummary = filesToInclude.Select(x => x == null ? Messages.yfglfrsbut(23394) : x.Name + Messages.yfglfrsbut(23130) + x.Length + Messages.yfglfrsbut(23690)).JoinStrings(Messages.yfglfrsbut(17547));
            Log.Info(Messages.yfglfrsbut(17548) + outputFile+ Messages.yfglfrsbut(17741) + fileSummary);
            // Drops nulls and removes case-insensitive duplicates of full paths; for example,
            // three inputs where one is null and two differ only by letter case leave one path.
            var includeFileInfos = filesToInclude.Where(x => x != null).Select(x => x.FullName).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            // A shorter list means nulls or duplicates were removed; this only warns, and
            // compression continues with the reduced list.
            if (includeFileInfos.Length != filesToInclude.Count)
            {
                var allFileNames = filesToInclude.Select(x => x?.FullName).JoinStrings(Messages.yfglfrsbut(17547));
                Log.Warn(Messages.yfglfrsbut(18140) + allFileNames);
            }
            // A failed delete is only logged, so the compressor still runs against the existing
            // file.
            if (outputFile.Exists)
            {
                try
                {
                    outputFile.Delete();
                }
                catch (Exception fileDeleteException)
                {
                    Log.Warn(Messages.yfglfrsbut(18249) + outputFile.FullName + Messages.yfglfrsbut(18204) + fileDeleteException.Message);
                }
            }

            var compressor = new SevenZipCompressor
            {
                ArchiveFormat = OutArchiveFormat.SevenZip,
                CompressionLevel = SevenZip.CompressionLevel.Normal,
            };
            
            compressor.CompressFiles(outputFile.FullName, includeFileInfos);
            // FileInfo caches Exists and Length, so without Refresh the check below would still
            // see the state from before compression.
            outputFile.Refresh();
            if (!outputFile.Exists)
            {
                throw new FileNotFoundException(Messages.yfglfrsbut(16469) + outputFile + Messages.yfglfrsbut(18420));
            }
            Log.Info(Messages.yfglfrsbut(16751) + outputFile + Messages.yfglfrsbut(16688) + outputFile.Length + Messages.yfglfrsbut(16659));
        }

        public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
        {
            ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
        }

        /// <summary>
        /// The library is initialized before the null check, so a missing library is reported
        /// before a null argument.
        /// </summary>
        public void ExtractArchive(SevenZipExtractArguments arguments)
        {
            InitializeSevenZipLibrary();
            if (arguments == null)
            {
                throw new ArgumentNullException(Messages.yfglfrsbut(17074));
            }
            Log.Info(Messages.yfglfrsbut(17027) + arguments);

            // Ensure the target directory exists
            if (!arguments.OutputDirectory.Exists)
            {
                Log.Info(Messages.yfglfrsbut(19714) + arguments.OutputDirectory);
                arguments.OutputDirectory.Create();
            }
            
            using var extractor = new SevenZipExtractor(arguments.Archive.FullName);
            extractor.ExtractArchive(arguments.OutputDirectory.FullName);
            // Lists only the top-level files of the output directory, including any that were
            // already there before extraction.
            Log.Info(Messages.yfglfrsbut(19951) +  arguments.OutputDirectory.EnumerateFiles().Select(x => x.Name + Messages.yfglfrsbut(23317) + x.Length + Messages.yfglfrsbut(23528)).JoinStrings(Messages.yfglfrsbut(20047)));
        }

        /// <summary>
        /// With the default level, Convert yields None, so the archive stores files uncompressed
        /// unless a level is passed.
        /// </summary>
        public void CreateFromDirectory(DirectoryInfo sourceDirectory, FileInfo outputFile, CompressionLevel compressionLevel = CompressionLevel.NoCompression)
        {
            InitializeSevenZipLibrary();
            Log.Info(Messages.yfglfrsbut(30283) + sourceDirectory.FullName + Messages.yfglfrsbut(30254) + outputFile.FullName);
            if (!sourceDirectory.Exists)
            {
                throw new DirectoryNotFoundException(Messages.yfglfrsbut(30431) + sourceDirectory.FullName);
            }

            if (outputFile.Exists)
            {
                try
                {
                    outputFile.Delete();
                }
                catch (Exception deleteException)
                {
                    Log.Warn(Messages.yfglfrsbut(30394) + outputFile.FullName + Messages.yfglfrsbut(30367) + deleteException.Message);
                }
            }
            
            // Directory is null for a path with no parent, such as a drive root.
            var outputDir = outputFile.Directory;
            if (outputDir == null)
            {
                throw new ArgumentException(Messages.yfglfrsbut(30539) + outputFile.FullName, Messages.yfglfrsbut(30718));    
            }

            if (!outputDir.Exists)
            {
                outputDir.Create();
            }

            new SevenZipCompressor
            {
                ArchiveFormat = OutArchiveFormat.SevenZip,
                CompressionLevel = Convert(compressionLevel)
            }.CompressDirectory(sourceDirectory.FullName, outputFile.FullName);
            outputFile.Refresh();
            if (outputFile.Exists)
            {
                Log.Info(Messages.yfglfrsbut(28823) + outputFile.FullName + Messages.yfglfrsbut(29158) + outputFile.Length + Messages.yfglfrsbut(29169));
            }
            else
            {
                throw new FileNotFoundException(Messages.yfglfrsbut(30653) + outputFile.FullName);
            }
        }
        
        private static SevenZip.CompressionLevel Convert(System.IO.Compression.CompressionLevel level)
        {
            // Maps each System.IO level to its nearest SevenZip level, for example SmallestSize to
            // Ultra; any unlisted value falls back to Normal.
            return level switch
            {
                System.IO.Compression.CompressionLevel.NoCompression => SevenZip.CompressionLevel.None,
                System.IO.Compression.CompressionLevel.Optimal => SevenZip.CompressionLevel.Normal,
                System.IO.Compression.CompressionLevel.Fastest => SevenZip.CompressionLevel.Fast,
                System.IO.Compression.CompressionLevel.SmallestSize => SevenZip.CompressionLevel.Ultra,
                _ => SevenZip.CompressionLevel.Normal,
            };
        }
        
        /// <summary>
        /// Double-checked locking: the unlocked check keeps loaded calls cheap, and the check
        /// inside the lock stops two threads that both saw "not loaded" from loading twice.
        /// </summary>
        private static void InitializeSevenZipLibrary()
        {
            if (IsLibraryLoaded())
            {
                return;
            }
                
            lock (LibraryLock)
            {
                if (IsLibraryLoaded())
                {
                    // race condition check
                    return;
                }
                if (!File.Exists(LibraryPath))
                {
                    var ex = Messages.yfglfrsbut(29311) + LibraryPath;
                    Log.Error(ex);
                    throw new FileNotFoundException(ex, LibraryPath);
                }
                LibraryHandle = Kernel32.LoadLibrary(LibraryPath);
                  
                // Matches both a null handle and one whose IsInvalid is true.
                if (LibraryHandle is not {IsInvalid: false})
                {
                    // Read straight after LoadLibrary, before any other Win32 call can overwrite
                    // the thread's last-error value.
                    var error = Kernel32.GetLastError();
                    var text = Messages.yfglfrsbut(29250) + LibraryPath
                        + Messages.yfglfrsbut(29221) + error;
                    Log.Error(text);
                    throw new Win32Exception(error, text);
                }

                // Runs only after a successful load, so the wrapper library is never pointed at a
                // file that failed to load.
                SevenZipCompressor.SetLibraryPath(LibraryPath);
                Log.Info(Messages.yfglfrsbut(29198) + LibraryPath + Messages.yfglfrsbut(29543) + LibraryHandle.DangerousGetHandle().ToHexadecimal());
            }
        }
        
        /// <summary>
        /// LibraryHandle is assigned before its validity is checked, so after a failed load it
        /// holds an invalid handle; later calls then throw here instead of retrying the load.
        /// </summary>
        internal static bool IsLibraryLoaded()
        {
            if (LibraryHandle == null)
            {
                return false;
            }

            if (LibraryHandle.IsInvalid)
            {
                throw new InvalidOperationException(Messages.yfglfrsbut(31842));
            }

            return true;
        }
    }
}
