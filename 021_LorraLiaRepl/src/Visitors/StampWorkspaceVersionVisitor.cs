/*
 * Runs before compilation and renames the assembly of every project in the solution to the stamped
 * name computed from that project.
 */
using System;
using System.Threading.Tasks;
using LorraLia.Repl.Scaffolding;
using Microsoft.CodeAnalysis;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Visitors
{
    internal sealed class StampWorkspaceVersionVisitor : AuraScriptVisitorBase
    {
        public StampWorkspaceVersionVisitor()
        {
            Priority = ScriptVisitorPriority.Lowest;
        }

        public override async Task<Solution> BeforeCompilationAsync(Solution solution)
        {
            var finalSolution = solution;
            foreach (var projectId in solution.ProjectIds)
            {
                // Read from the updated solution, which keeps the same project ids;
                // GetProjectOrThrow fails on an id it cannot find.
                var originalProject = finalSolution.GetProjectOrThrow(projectId);
                var stampedAssemblyName = await originalProject.GetStampedAssemblyName().ConfigureAwait(false);
                finalSolution = finalSolution.WithProjectAssemblyName(originalProject.Id, stampedAssemblyName);
            }

            return finalSolution;
        }
    }
}
