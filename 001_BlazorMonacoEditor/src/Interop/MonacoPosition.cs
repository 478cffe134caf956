/*
 * Holds a line and column pair for Monaco interop; a coordinate equal to zero is omitted from
 * serialized JSON.
 */
using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop {
	public readonly record struct MonacoPosition {
		[JsonPropertyName("lineNumber"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
		public int LineNumber { get; init; }

		[JsonPropertyName("column"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
		public int Column { get; init; }
	}
}
