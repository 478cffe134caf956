/*
 * Describes an editor command for Monaco interop, with lowercase JSON property names; every
 * property starts as null, and any property still null is left out of the serialized JSON.
 */
using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop {
	public sealed record Command {
		[JsonPropertyName("id"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
		public string Id { get; set; } = null!;

		[JsonPropertyName("title"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
		public string Title { get; set; } = null!;

		[JsonPropertyName("tooltip"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
		public string Tooltip { get; set; } = null!;

		/// <summary>
		/// System.Text.Json writes each element of this object array by its runtime type.
		/// </summary>
		[JsonPropertyName("arguments"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
		public object[] Arguments { get; set; } = null!;
	}
}
