/*
 * Holds the window-match expression for a trigger about the active window, plus command-line text,
 * at version 0. Its text form, hash and equality are built on WindowMatchParams.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;

namespace LorraLia.DefaultAuras.Triggers.WinActive
{
    public sealed record WinActiveTriggerProperties : AuraTriggerPropertiesBase, IEquatable<WinActiveTriggerProperties>
    {
        /// <summary>
        /// Starts as a fresh expression, so hashing and comparing a new instance does not meet a
        /// null value.
        /// </summary>
        public WindowMatchExpression WindowMatchParams { get; set; } = new();

        /// <summary>
        /// Text that the command line or name of the window's process contains; empty takes any process.
        /// </summary>
        public string CommandLine { get; set; }

        public override int Version { get; set; } = 0;

        public override string ToString()
        {
            return $"[WinActive Version {Version}, WindowMatchParams: {WindowMatchParams}]";
        }

        public override int GetHashCode()
        {
            // The hash and Equals both rest on WindowMatchParams alone, so equal instances hash
            // alike.
            return WindowMatchParams.GetHashCode();
        }

        public bool Equals(WinActiveTriggerProperties other)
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
