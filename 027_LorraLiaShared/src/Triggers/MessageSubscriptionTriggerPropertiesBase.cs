/*
 * Abstract record for triggers that react to message text, storing activation and deactivation
 * text, the evaluator type for each, case flags and automatic deactivation. Its copy constructor
 * hands inherited settings to the base before copying its seven properties, and PrintMembers
 * chains to the base.
 */
using System;
using Newtonsoft.Json;
using TordaLor.Evaluators;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Triggers;

[Serializable]
public abstract record MessageSubscriptionTriggerPropertiesBase : AuraTriggerPropertiesBase, IEquatable<MessageSubscriptionTriggerPropertiesBase>
{
    protected MessageSubscriptionTriggerPropertiesBase(MessageSubscriptionTriggerPropertiesBase original) : base(original)
    {
        this.Maybe(() =>
        {
            this.ActivationText = original.ActivationText;
            this.ActivationEvaluatorType = original.ActivationEvaluatorType;
            this.ActivationIgnoreCase = original.ActivationIgnoreCase;
        
            this.DeactivationText = original.DeactivationText;
            this.DeactivationEvaluatorType = original.DeactivationEvaluatorType;
            this.DeactivationIgnoreCase = original.DeactivationIgnoreCase;
        
            this.DeactivateAutomatically = original.DeactivateAutomatically;
        });
    }
    
    protected MessageSubscriptionTriggerPropertiesBase()
    {
    }

    public string ActivationText { get; set; }

    public TextEvaluatorType ActivationEvaluatorType { get; set; }

    /// <summary>
    /// The JSON key stays ActivationIgnoreText; changing it stops saved JSON from filling this
    /// property, while the C# name can change alone.
    /// </summary>
    [JsonProperty("ActivationIgnoreText")]
    public bool ActivationIgnoreCase { get; set; }

    public string DeactivationText { get; set; }

    public TextEvaluatorType DeactivationEvaluatorType { get; set; }

    /// <summary>
    /// Same mapping for the deactivation flag, under DeactivationIgnoreText.
    /// </summary>
    [JsonProperty("DeactivationIgnoreText")]
    public bool DeactivationIgnoreCase { get; set; }

    public bool DeactivateAutomatically { get; set; }

    public override string ToString()
    {
        // Null texts print as empty quotes, e.g. ActivationText = ''.
        return $"{GetType().Name} {{ {nameof(Id)} = {Id}, {nameof(ActivationText)} = '{ActivationText}', {nameof(DeactivationText)} = '{DeactivationText}' }}";
    }

    protected override bool PrintMembers(System.Text.StringBuilder builder)
    {
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
            // Follows the base's IsIgnored text; a null text appends nothing after " = ".
            builder.Append(nameof(ActivationText)).Append(" = ").Append(ActivationText).Append(", ");
            builder.Append(nameof(DeactivationText)).Append(" = ").Append(DeactivationText);
            return true;
        }

        return false;
    }
}
