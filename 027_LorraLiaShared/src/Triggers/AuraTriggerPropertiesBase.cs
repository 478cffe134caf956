/*
 * Abstract record adding the flags and timeouts shared by aura triggers. Its copy constructor
 * serves with-expressions of derived records, and its PrintMembers extends the member text they
 * print.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using LorraLia.Shared.Model;
using Newtonsoft.Json;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace LorraLia.Shared.Triggers;

[Serializable]
public abstract record AuraTriggerPropertiesBase : AuraPropertiesBase, IAuraTriggerProperties
{
    /// <summary>
    /// This explicit copy constructor replaces the synthesized one, so each new property must be
    /// copied here or with-copies keep its default; IsMinimized's initializer runs first and is
    /// then overwritten.
    /// </summary>
    protected AuraTriggerPropertiesBase(AuraTriggerPropertiesBase original) : base(original)
    {
        this.Maybe(() =>
        {
            this.IsIgnored = original.IsIgnored;
            this.ActivationTimeout = original.ActivationTimeout;
            this.DeactivationTimeout = original.DeactivationTimeout;
            IsInverted = original.IsInverted;
            this.IsMinimized = original.IsMinimized;
        });
    }
    
    protected AuraTriggerPropertiesBase()
    {
    }

    public bool IsIgnored { get; set; }
    public bool IsMinimized { get; set; } = true;

    public bool IsInverted { get; set; }

    public  TimeSpan  ActivationTimeout { get; set; }

    public TimeSpan DeactivationTimeout { get; set; }

    public override string ToString()
    {
        return $"{GetType().Name} {{ {nameof(Id)} = {Id} }}";
    }

    /// <summary>
    /// Appends IsIgnored only when the base wrote members and returned true, giving e.g. "...,
    /// IsIgnored = False"; otherwise nothing is added.
    /// </summary>
    protected override bool PrintMembers(System.Text.StringBuilder builder)
    {
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
            builder.Append(nameof(IsIgnored)).Append(" = ").Append(IsIgnored);
            return true;
        }

        return false;
    }
}
