using LorraLia.Shared.Bindings;

namespace LorraLia.Controls.Bindings
{
    public partial class BindingViewerDependencies
    {
        /// <summary>
        /// The one instance whose editor BindingViewer takes as its default Editor.
        /// </summary>
        public static BindingViewerDependencies Instance { get; } = new();

        public IAuraBindingsEditor BindingsEditor { get; set; }
    }
}
