using System.Reactive.Subjects;

namespace LorraLia.BehaviorTree.Editor
{
    public partial class BTTreeView
    {
        /// <summary>
        /// Whether the window the tree view is shown in is visible, as last pushed from it.
        /// </summary>
        private readonly BehaviorSubject<bool> visibleSubject = new(false);
    }
}

namespace LorraLia.BehaviorTree.Editor.Rete
{
    public partial class BTReteComponent
    {
        /// <summary>
        /// Whether the window the graph is shown in is visible, as last pushed from it.
        /// </summary>
        private readonly BehaviorSubject<bool> visibleSubject = new(false);
    }
}
