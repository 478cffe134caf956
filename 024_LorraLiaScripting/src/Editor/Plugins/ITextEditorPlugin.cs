namespace LorraLia.Scripting.Editor.Plugins;

/// <summary>
/// An addition to the text editor of one project file; each editor tab holds the plugins of its file.
/// </summary>
public interface ITextEditorPlugin
{
}
