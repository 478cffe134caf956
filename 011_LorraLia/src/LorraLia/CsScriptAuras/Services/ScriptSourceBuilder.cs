/*
 * Produces the source text that user scripts are compiled from and the namespaces they can use
 * without writing using directives. ScriptSourceBuilder wraps each gathered script in a banner
 * naming it and joins the blocks into one text, and PopulateReferences collects a script and every
 * script it references into a set. ScriptNamespacesHelper builds a deduplicated namespace list
 * once, and UsingDirectivesRewriter adds a using directive for each listed namespace that the
 * compilation unit does not already import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LorraLia.CsScriptAuras.Scripting;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Services;

internal sealed partial class ScriptSourceBuilder : ScriptSourceProviderBase
{
    private static readonly IFluentLog Log = typeof(ScriptSourceProviderBase).PrepareLogger();

    /// <summary>
    /// All banner lines start with //, so they compile as comments. For a script named A with
    /// source x; the block is a slash line, "// Script: A", a slash line, x; and a closing slash
    /// line.
    /// </summary>
    private static string PrepareCode(IUserScript script)
    {
        var result = new StringBuilder();

        result.AppendLine("//////////////////////////////////");
        result.AppendLine($"// Script: {script.ScriptName}");
        result.AppendLine("//////////////////////////////////");

        // AppendLine keeps the closing banner on its own line even when the source has no trailing
        // line break.
        result.AppendLine(script.SourceCode);

        result.AppendLine("//////////////////////////////////");

        return result.ToString();
    }

    public override string BuildSources(IUserScript script)
    {
        // Each block already ends in a line break, so the two-newline separator leaves two empty
        // lines between blocks.
        return GetAllReferencedScripts(script).Select(PrepareCode).JoinStrings(Environment.NewLine + Environment.NewLine);
    }

    private static void PopulateReferences(IUserScript root, ISet<IUserScript> references)
    {
        // When Add returns false the script was already seen, so cycles end. With A referencing B
        // and B referencing A, A and B are added and the second visit to A returns at once. Null
        // scripts are skipped, and null reference lists count as empty.
        if (root == null || !references.Add(root))
        {
            return;
        }

        foreach (var child in root.ScriptReferences.EmptyIfNull())
        {
            PopulateReferences(child, references);
        }
    }
}

public static class ScriptNamespacesHelper
{
    private static readonly IReadOnlyList<string> Namespaces;

    static ScriptNamespacesHelper()
    {
        // The HashSet drops repeats such as the doubled Unity namespace. The list order follows
        // the set's enumeration, not this listing.
        Namespaces = new HashSet<string>
        {
            typeof(IScriptExecutor).Namespace,
            typeof(LorraLia.Shared.IEyeSharedServices).Namespace,
            typeof(LorraLia.Shared.Model.IAuraContext).Namespace,
            typeof(DynamicData.IObservableCache<,>).Namespace,
            typeof(Unity.IUnityContainer).Namespace,
            typeof(LorraLia.CsScriptAuras.Scripting.UserSpace.ScriptExecutorBase).Namespace,
            typeof(System.Diagnostics.Process).Namespace,
            typeof(ObjectExtensions).Namespace,
            typeof(Enumerable).Namespace,
            typeof(Dictionary<,>).Namespace,
            typeof(Array).Namespace,
            typeof(System.Collections.ArrayList).Namespace,
            typeof(List<>).Namespace,
            typeof(System.Reflection.BindingFlags).Namespace,
            typeof(TordaLor.Scaffolding.ReactiveRectangle).Namespace,
            typeof(System.Threading.Tasks.Task).Namespace,
            typeof(System.Threading.Thread).Namespace,
            typeof(System.Reactive.Linq.Observable).Namespace,
            typeof(LorraLia.Shared.Scaffolding.CanSetContextExtensions).Namespace,
            typeof(LorraLia.Shared.Overlays.IAuraOverlay).Namespace,
            typeof(LorraLia.Shared.Triggers.IAuraTrigger).Namespace,
            typeof(LorraLia.Shared.Actions.IAuraAction).Namespace,
            typeof(LorraLia.Shared.Actions.IComplexAuraAction).Namespace,
            typeof(LorraLia.Shared.Triggers.IComplexAuraTrigger).Namespace,
            typeof(LorraLia.Shared.Overlays.IComplexAuraOverlay).Namespace,
            typeof(TordaLor.Native.IOverlayViewModel).Namespace,
            typeof(JetBrains.Annotations.UsedImplicitlyAttribute).Namespace,
            typeof(PropertyBinder.Binder<>).Namespace,
            typeof(DisposableReactiveObject).Namespace,
            typeof(Unity.IUnityContainer).Namespace,
            typeof(LorraLia.Shared.Services.IWindowHandleMatcher).Namespace,
            typeof(System.Collections.Concurrent.ConcurrentDictionary<,>).Namespace,
            typeof(System.IO.FileInfo).Namespace,
            typeof(IFluentLog).Namespace
        }.ToList();
    }

    public static IReadOnlyList<string> GetNamespaces()
    {
        return Namespaces;
    }
}

internal sealed class UsingDirectivesRewriter : CSharpSyntaxRewriter
{
    public override SyntaxNode VisitCompilationUnit(CompilationUnitSyntax node)
    {
        var existingUsingDirectives = node.Usings.Select(x => x.Name.ToString()).ToHashSet();
        var usingsToInject = ScriptNamespacesHelper.GetNamespaces()
            .Where(x => !existingUsingDirectives.Contains(x))
            .Select(x => SyntaxFactory.UsingDirective(SyntaxFactory.ParseName(x))).ToArray();
        // Syntax nodes are immutable, so AddUsings returns a new unit with the directives appended
        // after the existing ones. Base is not called, so usings inside nested namespaces are
        // neither checked nor visited.
        return node.AddUsings(usingsToInject);
    }
}
