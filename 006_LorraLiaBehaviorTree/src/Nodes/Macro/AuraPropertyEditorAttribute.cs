namespace LorraLia.Shared.Metadata;

/// <summary>
/// Names the templates that edit a settings type and describe it in the tree view.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
internal sealed class AuraPropertyEditorAttribute : Attribute
{
    public string EditorTemplate { get; set; }

    public string TreeViewDescriptionTemplateKey { get; set; }
}
