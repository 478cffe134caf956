/*
 * Sets a REPL project's basic imports, then adds each reference announced by the provider.
 * Disposing the returned subscription stops handling later batches.
 */
using System;
using System.Linq;
using LorraLia.Repl;
using LorraLia.Scripting.Services;
using TordaLor.Logging;

namespace LorraLia.Scripting.Scaffolding;

public static class ReplProjectExtensions
{
    public static IDisposable InitializeReferencesForWebUi(this IReplProject project, string[] basicImports,
        IDefaultReferencesProvider defaultReferencesProvider, IFluentLog log)
    {
        var references = project.InitializeReferences();
        // The given imports come first, followed by those derived from the project's references.
        project.BasicImports = basicImports.Concat(references.ImportsFromReferences).ToArray();
        var web = project.Services.Web;
        return defaultReferencesProvider.References.Subscribe(x =>
        {
            foreach (var uri in x)
            {
                // Not awaited: every URI in a batch starts at once, and the URIs may finish in any
                // order.
                AddReferenceAsync(uri);
            }

            // Because this is async void, the catch below is the only place a failure surfaces;
            // the failure is logged and the other references carry on.
            async void AddReferenceAsync(Uri uri)
            {
                try
                {
                    log.Debug($"Processing uri {uri}");
                    // A file URI adds its local path. A nuget scheme in any case, such as NuGet,
                    // goes to the dependencies. Anything else is downloaded and named by its last
                    // segment, so a path ending /libs/Foo.dll gives Foo.dll.
                    if (uri.IsFile)
                    {
                        log.Debug($"Adding file reference {uri}");
                        project.Compilation.AddReference(uri.LocalPath);
                    }
                    else if (string.Equals(uri.Scheme, "nuget", StringComparison.OrdinalIgnoreCase))
                    {
                        log.Debug($"Adding nugetreference {uri}");
                        await project.Dependencies.AddNugetReferenceAsync(uri); 
                    }
                    else
                    {
                        log.Debug($"Adding reference from web {uri}");
                        var bytes = await web.DownloadData(uri);
                        project.Compilation.AddReference(bytes, uri.Segments.Last());
                    }
                }
                catch (Exception e)
                {
                    log.Error($"[EXCEPTION] Failed to load reference {uri}", e);
                }
            }
        });
    }
}
