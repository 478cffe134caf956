/*
 * Base for triggers set by text messages. OnMessageReceived gives each message's text to an
 * activation and a deactivation evaluator. It turns TriggerValue on when the activation expression
 * is empty or matches, and otherwise off when the deactivation expression is empty or matches, so
 * a message matching both activates. Two more handlers serve automatic deactivation: a predicate
 * that is true while active with DeactivateAutomatically set, and a reset that sets TriggerValue
 * to false.
 */
using System;
using System.Reactive.Linq;
using LorraLia.Shared.Services;
using Newtonsoft.Json;
using TordaLor.Logging;
using TordaLor.UI.Evaluators;
using PropertyBinder;

namespace LorraLia.Shared.Triggers
{
    public abstract partial class MessageSubscriptionTriggerBase<TProperties> : LegacyAuraTriggerBase<TProperties>
        where TProperties : MessageSubscriptionTriggerPropertiesBase, IAuraTriggerProperties, new()
    {
        private static readonly Binder<MessageSubscriptionTriggerBase<TProperties>> Binder;
        
        private static readonly TimeSpan ManuallyActivatedActiveDuration;

        private bool deactivateAutomatically;
        private string lastMessageText;
        private AuraTextMessage lastMessage;
        
        public bool DeactivateAutomatically
        {
            get => deactivateAutomatically;
            set => deactivateAutomatically = value;
        }

        public ISwitchableTextEvaluatorViewModel ActivationTextEvaluator { get; }

        public ISwitchableTextEvaluatorViewModel DeactivationTextEvaluator { get; }

        public string LastMessageText => lastMessageText;

        public AuraTextMessage LastMessage => lastMessage;
        
        private void OnMessageReceived(AuraTextMessage? message)
        {
            try
            {
                if (message == null)
                {
                    return;
                }

                Log.Debug(() => StringDecryptor.kuxiidrrjp(38684));

                // Both evaluators get the text before either IsMatch is read.
                ActivationTextEvaluator.Text = message.Text;
                DeactivationTextEvaluator.Text = message.Text;

                // An empty activation expression activates on every non-null message, so the
                // deactivation branch is never reached.
                if (string.IsNullOrEmpty(ActivationTextEvaluator.Expression) || ActivationTextEvaluator.IsMatch)
                {
                    Log.Debug(() => StringDecryptor.kuxiidrrjp(38326));
                    TriggerValue = true;
                }
                else if (string.IsNullOrEmpty(DeactivationTextEvaluator.Expression) || DeactivationTextEvaluator.IsMatch)
                {
                    // Reached only when activation did not match; an empty deactivation expression
                    // turns the trigger off on any such message.
                    Log.Debug(() => StringDecryptor.kuxiidrrjp(38296));
                    TriggerValue = false;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the message and not rethrown.
                Log.Error(StringDecryptor.kuxiidrrjp(38349) + message, ex);
            }
        }

        /// <summary>
        /// True only while the trigger is active and automatic deactivation is on; the tuple
        /// argument is not read.
        /// </summary>
        private bool OnDeactivateAutomaticallyChanged(ValueTuple<bool, bool> t)
        {
            return DeactivateAutomatically && IsActive == true;
        }
        
        private void OnDeactivateAutomaticallyOrActiveChanged()
        {
            // Sets the value to false with no check of its own.
            TriggerValue = false;
        }
    }
}
