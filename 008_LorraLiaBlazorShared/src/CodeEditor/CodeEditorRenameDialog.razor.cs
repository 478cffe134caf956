/*
 * Holds the state of a modal dialog that edits a single text value. That state is the title,
 * label, placeholder and the text itself. A FluentValidation rule rejects null, empty or
 * whitespace-only text.
 */
using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using AntDesign;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.CodeEditor;

public partial class CodeEditorRenameDialog : BlazorReactiveComponent
{
    /// <summary>
    /// Only this class can assign it.
    /// </summary>
    public EditContext EditContextRef { get; private set; }

    /// <summary>
    /// Validates the dialog itself: the rule on Text delegates to a nested string validator whose
    /// NotEmpty check does the rejecting.
    /// </summary>
    public InlineValidator<CodeEditorRenameDialog> Validator { get; } = new()
    {
        v => v.RuleFor(x => x.Text)
            .SetValidator(new InlineValidator<string>
            {
                x => x.RuleFor(y => y).NotEmpty()
            })
    };

    public string Text { get; set; }
    
    public string Label { get; set; }
    
    public string Placeholder { get; set; }
    
    public string Title { get; set; }

    public ModalRef<string> ModalRef { get; set; }

    public Func<string, Task> OnValidSubmit { get; set; }
}
