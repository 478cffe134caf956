/*
 * Holds the window-match expression for a trigger about whether a matching window exists, at
 * version 0; its text form, hash and equality all use that one expression.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;

namespace LorraLia.DefaultAuras.Triggers.WinExists
{
    public sealed record WinExistsTriggerProperties : AuraTriggerPropertiesBase, IEquatable<WinExistsTriggerProperties>
    {
        /// <summary>
        /// Set to a new expression so GetHashCode and Equals have a value to work with on a fresh
        /// instance.
        /// </summary>
        public WindowMatchExpression WindowMatchParams { get; set; } = new();

        public override int Version { get; set; } = 0;

        public override string ToString()
        {
            return $"[WinExists Version {Version}, WindowMatchParams: {WindowMatchParams}]";
        }

        public override int GetHashCode()
        {
            return WindowMatchParams.GetHashCode();
        }

        public bool Equals(WinExistsTriggerProperties other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return string.Equals(WindowMatchParams, other.WindowMatchParams);
        }
    }
}
