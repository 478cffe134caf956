using System.Reactive.Disposables;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Host.Mef;

namespace LorraLia.Repl;

public readonly partial struct ReferenceDescriptor
{
    public ReferenceDescriptor(string ns, string id, Assembly asm)
    {
        this.ns = ns;
        this.id = id;
        this.asm = asm;
    }

    /// <summary>
    /// The referenced file as given; null for a namespace-only reference.
    /// </summary>
    public string ReferenceString => id;
}

public abstract partial class LegacyCsharpDynamicMethod<TDelegate>
{
    /// <summary>
    /// Characters that cannot stand in an identifier.
    /// </summary>
    protected static readonly Regex NonAlphaNumeric = new("[^a-zA-Z0-9_]", RegexOptions.Compiled);

    private string executorSourceCode;
    private TDelegate dynamicDelegate;

    protected LegacyCsharpDynamicMethod(IReplProject project)
    {
        Project = project;
    }
}

public partial class ReactiveWorkspace
{
    private readonly CompositeDisposable anchors = new();
    private readonly object solutionGate = new();
    private Solution replacedSolution;

    public ReactiveWorkspace() : base(MefHostServices.DefaultHost, nameof(ReactiveWorkspace))
    {
    }

    /// <summary>
    /// Makes the solution current when it belongs to this workspace; the one it replaces is kept for the change event.
    /// </summary>
    private bool TrySetCurrentSolution(Solution solution)
    {
        if (solution.Workspace != this)
        {
            return false;
        }

        lock (solutionGate)
        {
            replacedSolution = CurrentSolution;
            SetCurrentSolution(solution);
        }

        return true;
    }

    /// <summary>
    /// Tells the workspace's listeners that the current solution was replaced by the given one.
    /// </summary>
    private void OnCurrentSolutionChanged(Solution solution)
    {
        RaiseWorkspaceChangedEventAsync(WorkspaceChangeKind.SolutionChanged, replacedSolution ?? solution, solution);
    }

    protected override void Dispose(bool finalize)
    {
        anchors.Dispose();
        base.Dispose(finalize);
    }
}
