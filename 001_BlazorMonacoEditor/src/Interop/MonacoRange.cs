/*
 * Describes a span from a start line and column to an end line and column for Monaco interop,
 * serialized under camelCase names.
 */
using System;
using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop {
	public readonly record struct MonacoRange {
		/// <summary>
		/// With WhenWritingDefault, any coordinate equal to zero is dropped from the JSON rather
		/// than written as 0, so a default instance serializes to an empty object.
		/// </summary>
		[JsonPropertyName("startLineNumber"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
		public int StartLineNumber { get; init; }

		[JsonPropertyName("startColumn"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
		public int StartColumn { get; init; }

		[JsonPropertyName("endLineNumber"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
		public int EndLineNumber { get; init; }

		[JsonPropertyName("endColumn"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
		public int EndColumn { get; init; }
	}
}
