/*
 * Reports whether a window matching a target expression exists, leaving the matching itself to an
 * IWindowSelector service. TargetWindow has no storage of its own and reads and writes the
 * selector's expression, so loading properties reconfigures the selector directly. WindowChanged
 * turns a matched window handle into the trigger's boolean state.
 */
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Triggers.WinExists
{
    internal sealed partial class WinExistsTrigger : LegacyAuraTriggerBase<WinExistsTriggerProperties>, IWinExistsTrigger
    {
        private static readonly IFluentLog Log = typeof(WinExistsTrigger).PrepareLogger();
        private readonly IWindowSelector windowSelectorService;
        private readonly string triggerName;
        private readonly string triggerDescription;

        public IWindowHandle ActiveWindow => windowSelectorService.ActiveWindow;

        [AuraProperty]
        public WindowMatchExpression TargetWindow
        {
            // The value lives in the selector service; this property only forwards to it.
            get => windowSelectorService.TargetWindow;
            set => windowSelectorService.TargetWindow = value;
        }

        public string TriggerName => triggerName;

        public string TriggerDescription => triggerDescription;

        private void WindowChanged(IWindowHandle window)
        {
            // A null handle means no window matches, so the trigger becomes false; any non-null
            // handle makes it true.
            OnTrigger(window != null);
        }

        protected override void VisitLoad(WinExistsTriggerProperties properties)
        {
            base.VisitLoad(properties);
            // Base properties are loaded first, then the match expression is pushed into the
            // selector.
            TargetWindow = properties.WindowMatchParams;
        }

        protected override void VisitSave(WinExistsTriggerProperties properties)
        {
            // Saving mirrors loading in reverse order: the match expression is written first, then
            // the base properties.
            properties.WindowMatchParams = TargetWindow;
            base.VisitSave(properties);
        }

        public override string ToString()
        {
            return $"{base.ToString()}, TargetWindow: {TargetWindow}";
        }
    }
}
