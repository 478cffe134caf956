using LorraLia.Shared.Services;
using ReactiveUI;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Triggers.WinExists
{
    /// <summary>
    /// The constructor WinExistsTrigger.cs lacks: the trigger follows the window that the selector matches.
    /// </summary>
    internal sealed partial class WinExistsTrigger
    {
        public WinExistsTrigger(IWindowSelector windowSelectorService)
        {
            this.windowSelectorService = windowSelectorService.AddTo(Anchors);
            triggerName = "Win Exists";
            triggerDescription = "Activates while a window matching the target exists";

            windowSelectorService
                .WhenAnyValue(x => x.ActiveWindow)
                .Subscribe(WindowChanged)
                .AddTo(Anchors);
        }
    }
}
