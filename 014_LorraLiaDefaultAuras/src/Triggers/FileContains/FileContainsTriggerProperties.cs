/*
 * Describes a trigger that checks the content of a file through its path, a text expression with
 * its evaluator type and case setting, and a schema version. A new instance defaults to the
 * extended wildcard type, the expression "*" and ignored case. Equality, hashing and ToString
 * cover all five members.
 */
using System;
using System.Text;
using LorraLia.Shared.Triggers;
using TordaLor.Evaluators;

namespace LorraLia.DefaultAuras.Triggers.FileContains
{
    public sealed record FileContainsTriggerProperties : AuraTriggerPropertiesBase, IEquatable<FileContainsTriggerProperties>
    {
        public string TargetFilePath { get; set; }

        public string EvaluatorExpression { get; set; } = "*";

        public TextEvaluatorType EvaluatorType { get; set; } = TextEvaluatorType.WildcardExtended;

        /// <summary>
        /// Applies to evaluating the expression, not to equality. Equals compares paths and
        /// expressions case-sensitively, so "*.LOG" and "*.log" make different records.
        /// </summary>
        public bool EvaluatorIgnoreCase { get; set; } = true;

        public override int Version { get; set; } = 1;

        public override string ToString()
        {
            return new StringBuilder()
                .AppendLine($"[FileContainsTriggerProperties v{Version}]")
                .AppendLine($"Path: {TargetFilePath}")
                .AppendLine($"Evaluator: {EvaluatorType} {EvaluatorExpression}, IgnoreCase: {EvaluatorIgnoreCase}")
                .AppendLine($"[/FileContainsTriggerProperties v{Version}]")
                .ToString();
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null path or expression contributes 0 before mixing, so hashing tolerates
                // nulls the same way the static string.Equals in Equals does.
                var hashCode = (TargetFilePath != null ? TargetFilePath.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (EvaluatorExpression != null ? EvaluatorExpression.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ EvaluatorType.GetHashCode();
                hashCode = (hashCode * 397) ^ EvaluatorIgnoreCase.GetHashCode();
                hashCode = (hashCode * 397) ^ Version;
                return hashCode;
            }
        }

        public bool Equals(FileContainsTriggerProperties other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(TargetFilePath, other.TargetFilePath) && string.Equals(EvaluatorExpression, other.EvaluatorExpression) && EvaluatorType == other.EvaluatorType && EvaluatorIgnoreCase == other.EvaluatorIgnoreCase && Version == other.Version;
        }
    }
}
