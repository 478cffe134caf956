/*
 * Holds one constant string key naming the extended variable editor template.
 */
namespace LorraLia.Blazor.Controls
{
    public static class DefaultVariableEditorTemplateKeys
    {
        public const string ExtendedTemplate = "DefaultVariableEditorExtendedTemplate";
    }
}
