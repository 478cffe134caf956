/*
 * Record for one text message: its timestamp and sender are fixed at creation, while channel,
 * text, status, latency and match flag can change later. Status starts as Active. ToString lists
 * these fields and then appends whatever the base record formats.
 */
using System.ComponentModel;
using JetBrains.Annotations;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Triggers;

[PublicAPI]
[Localizable(false)]
public sealed record AuraTextMessage : ReactiveRecord
{
    public DateTimeOffset Timestamp { get; init; }

    public string Sender { get; init; }

    public string Channel { get; set; }

    public string Text { get; set; }

    public AuraTextMessageStatus Status { get; set; } = AuraTextMessageStatus.Active;

    public TimeSpan Latency { get; set; }

    public bool IsMatched { get; set; }
    
    public override string ToString()
    {
        var builder = new ToStringBuilder($"{nameof(AuraTextMessage)}")
        {
            {nameof(Timestamp), Timestamp},
            {nameof(Sender), Sender},
            {nameof(Channel), Channel},
            {nameof(Text), Text},
            {nameof(Latency), Latency},
            {nameof(IsMatched), IsMatched},
            {nameof(Status), Status},
        };
        
        FormatToString(builder);
        return builder.ToString();
    }
}
