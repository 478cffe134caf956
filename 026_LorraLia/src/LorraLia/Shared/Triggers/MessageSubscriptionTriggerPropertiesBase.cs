/*
 * Holds the text settings a message-subscription trigger uses to activate and deactivate, each
 * with its own evaluator type and case option.
 */
using Newtonsoft.Json;
using TordaLor.Evaluators;

namespace LorraLia.Shared.Triggers
{
    public abstract record MessageSubscriptionTriggerPropertiesBase : AuraTriggerPropertiesBase
    {
        public string ActivationText { get; set; }

        public TextEvaluatorType ActivationEvaluatorType { get; set; }

        /// <summary>
        /// Stored in JSON under the key ActivationIgnoreText rather than the property name, so
        /// saved data must keep that key.
        /// </summary>
        [JsonProperty("ActivationIgnoreText")]
        public bool ActivationIgnoreCase { get; set; }

        public string DeactivationText { get; set; }

        public TextEvaluatorType DeactivationEvaluatorType { get; set; }

        /// <summary>
        /// Same mapping as above, with the JSON key DeactivationIgnoreText.
        /// </summary>
        [JsonProperty("DeactivationIgnoreText")]
        public bool DeactivationIgnoreCase { get; set; }

        public bool DeactivateAutomatically { get; set; }
    }
}
