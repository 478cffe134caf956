/*
 * Converts between a script and its persisted project properties. SaveProperties captures a
 * property snapshot, LoadProperties applies one back asynchronously, and SaveStateToArray produces
 * the saved state as a byte array.
 */
using System.Collections.Immutable;
using Microsoft.CodeAnalysis.Host.Mef;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using LorraLia.Scripting.Projects;
using LorraLia.Repl;
using JetBrains.Annotations;

namespace LorraLia.Scripting.Services
{
    public interface IEyeProjectSerializer
    {
        /// <summary>
        /// Saves project property but not assemblies themself
        /// </summary>
        EyeProjectProperties SaveProperties([NotNull] IAuraScript script);

        Task LoadProperties([NotNull] IAuraScript script, EyeProjectProperties projectProperties);
        Task<byte[]> SaveStateToArray([NotNull] IAuraScript script);
    }
}
