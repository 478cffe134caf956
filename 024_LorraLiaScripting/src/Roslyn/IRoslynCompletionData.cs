/*
 * Completion entry for the editor that extends RoslynPad's completion data with Roslyn's
 * description of the item.
 */
using System.Collections.Immutable;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Completion;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;
using TordaLor;
using TordaLor.Scaffolding;
using RoslynPad.Editor;

namespace LorraLia.Scripting.Roslyn;

public interface IRoslynCompletionData : ICompletionDataEx
{
    /// <summary>
    /// Kept as Roslyn's tagged text parts, so each part of the description can be rendered
    /// according to its kind.
    /// </summary>
    CompletionDescription DescriptionParts { get; }
}
