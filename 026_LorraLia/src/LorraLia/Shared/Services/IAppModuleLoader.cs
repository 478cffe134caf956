/*
 * Module loader with a loaded flag and an asynchronous LoadModules entry point.
 */
using System.Threading.Tasks;
using TordaLor.Common;

namespace LorraLia.Shared.Services;

public interface IAppModuleLoader : IModuleLoader, IHasLoaded
{
    Task LoadModules();
}
