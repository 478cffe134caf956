/*
 * Extracts an embedded helper binary into the working directory and runs it against a target file
 * with arguments naming the .rsrc section. It throws ExternalException when the helper exits with
 * a nonzero code.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using CmdHelpers;
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace LorraLia.Shared.Scaffolding;

public static class PEFileUtils
{
    public static void RemoveResourcesSection(FileInfo targetFile)
    {
        var patcher = StaticWorkingDirectory.File(@"ImageHlp.dll");
        EmbeddedResource.GetStreamFor(patcher.Directory!, "ImageHlp.dll")
            .WriteToFile(patcher, true);
        patcher.Directory!.MakeSureDirectoryExists();
        var patcherFullName = patcher.FullName;
        // The target path is quoted so that a path containing spaces stays a single argument.
        using var process = CmdUtils.RunCmd(patcherFullName, $"-fn=\"{targetFile}\" -el=.rsrc",
            patcher.DirectoryName, Encoding.UTF8);
        if (process.ExitCode != 0)
        {
            throw new ExternalException($"Failed to patch file {targetFile}");
        }
    }
}
