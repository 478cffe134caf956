using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop
{
    /// <summary>
    /// A single edit operation, that acts as a simple replace.
    /// i.e. Replace text at `range` with `text` in model.
    /// </summary>
    public class SingleEditOperation : IEquatable<SingleEditOperation>
    {
        /// <summary>
        /// The range to replace. This can be empty to emulate a simple insert.
        /// </summary>
        [JsonPropertyName("range")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public MonacoRange? Range { get; set; }

        /// <summary>
        /// The text to replace with. This can be null to emulate a simple delete.
        /// </summary>
        [JsonPropertyName("text")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string Text { get; set; } = null!;

        /// <summary>
        /// This indicates that this operation has "insert" semantics.
        /// i.e. forceMoveMarkers = true => if `range` is collapsed, all markers at the position will be moved.
        /// </summary>
        [JsonPropertyName("forceMoveMarkers")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public bool? ForceMoveMarkers { get; set; }

        /// <inheritdoc/>
        public override int GetHashCode() => HashCode.Combine(Range, Text, ForceMoveMarkers);

        /// <inheritdoc/>
        public override bool Equals(object obj) =>
            obj is SingleEditOperation other && obj.GetType() == GetType() && Equals(other);

        /// <inheritdoc/>
        public virtual bool Equals(SingleEditOperation other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            return ReferenceEquals(this, other) ||
                   Equals(Range, other.Range) && Text == other.Text && ForceMoveMarkers == other.ForceMoveMarkers;
        }

        public virtual SingleEditOperation Clone()
        {
            return new SingleEditOperation
            {
                Range = Range,
                Text = Text,
                ForceMoveMarkers = ForceMoveMarkers
            };
        }
    }
}
