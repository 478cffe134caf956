/*
 * Contract for asynchronously saving an aura script project to a given file.
 */
using System.IO;
using System.Threading.Tasks;
using LorraLia.Repl;

namespace LorraLia.Scripting.Services;

public interface IAuraScriptSerializer
{
    Task SaveToFile(IAuraScript project, FileInfo projectFile);
}
