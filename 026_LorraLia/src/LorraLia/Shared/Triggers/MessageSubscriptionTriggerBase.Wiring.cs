using System;
using System.Reactive.Linq;
using LorraLia.Shared.Services;
using ReactiveUI;
using TordaLor.Scaffolding;
using TordaLor.UI.Evaluators;

namespace LorraLia.Shared.Triggers
{
    /// <summary>
    /// The parts MessageSubscriptionTriggerBase.cs lacks: its evaluators, the settings they load from and save
    /// to, the hand-over of received messages and the automatic deactivation.
    /// </summary>
    public abstract partial class MessageSubscriptionTriggerBase<TProperties>
    {
        private bool? triggerValue;

        protected MessageSubscriptionTriggerBase()
        {
            ActivationTextEvaluator = new SwitchableTextEvaluatorViewModel().AddTo(Anchors);
            DeactivationTextEvaluator = new SwitchableTextEvaluatorViewModel().AddTo(Anchors);

            this.WhenAnyValue(x => x.DeactivateAutomatically, x => x.IsActive, (deactivate, isActive) => (deactivate, isActive == true))
                .Where(OnDeactivateAutomaticallyChanged)
                .Subscribe(_ => OnDeactivateAutomaticallyOrActiveChanged())
                .AddTo(Anchors);
        }

        protected bool? TriggerValue
        {
            get => triggerValue;
            set
            {
                triggerValue = value;
                OnTrigger(value);
            }
        }

        /// <summary>
        /// Called by the derived trigger for each message its source delivers.
        /// </summary>
        protected void HandleMessage(AuraTextMessage message)
        {
            if (message != null)
            {
                lastMessage = message;
                lastMessageText = message.Text;
                RaisePropertyChanged(nameof(LastMessage));
                RaisePropertyChanged(nameof(LastMessageText));
            }

            OnMessageReceived(message);
        }

        protected override void VisitLoad(TProperties source)
        {
            ActivationTextEvaluator.Expression = source.ActivationText;
            ActivationTextEvaluator.EvaluatorType = source.ActivationEvaluatorType;
            ActivationTextEvaluator.IgnoreCase = source.ActivationIgnoreCase;
            DeactivationTextEvaluator.Expression = source.DeactivationText;
            DeactivationTextEvaluator.EvaluatorType = source.DeactivationEvaluatorType;
            DeactivationTextEvaluator.IgnoreCase = source.DeactivationIgnoreCase;
            DeactivateAutomatically = source.DeactivateAutomatically;
            base.VisitLoad(source);
        }

        protected override void VisitSave(TProperties target)
        {
            base.VisitSave(target);
            target.ActivationText = ActivationTextEvaluator.Expression;
            target.ActivationEvaluatorType = ActivationTextEvaluator.EvaluatorType;
            target.ActivationIgnoreCase = ActivationTextEvaluator.IgnoreCase;
            target.DeactivationText = DeactivationTextEvaluator.Expression;
            target.DeactivationEvaluatorType = DeactivationTextEvaluator.EvaluatorType;
            target.DeactivationIgnoreCase = DeactivationTextEvaluator.IgnoreCase;
            target.DeactivateAutomatically = DeactivateAutomatically;
        }
    }
}
