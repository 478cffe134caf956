using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop
{
    /// <summary>
    /// Every property is a string passed to the editor as it stands. Nothing here checks it against
    /// the values the editor accepts, so a misspelt value still serialises and is sent. A property
    /// left null is omitted from the JSON, so the editor receives no value for that setting. Any
    /// non-null string is written whatever its content. The JSON names come only from the
    /// JsonPropertyName attributes, so renaming a C# property leaves the payload unchanged, while
    /// editing an attribute string changes the key the editor receives. Each '= default!'
    /// initialiser leaves the property null and only silences the nullable warning, so code reading
    /// these values must still handle null. The Multiple properties cover navigations with two or
    /// more results, and the Alternative properties cover their commands.
    /// </summary>
    public class GotoLocationOptions
    {
        /// <summary>
        /// This setting controls the visibility of the subemenu in the context menu and the default behavior in the event of multiple results
        /// </summary>
        [JsonPropertyName("multiple"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string Multiple { get; set; } = default!;

        /// <summary>
        /// This setting controls the default action of the editor when invoking 'Go to Definition' for two or more definition results 
        /// </summary>
        [JsonPropertyName("multipleDefinitions"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public string MultipleDefinitions { get; set; } = default!;

        /// <summary>
        /// This setting controls the default action of the editor when invoking 'Go to Type Definition' for two or more type definitions results
        /// </summary>
        [JsonPropertyName("multipleTypeDefinitions"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public string MultipleTypeDefinitions { get; set; } = default!;

        /// <summary>
        /// This setting controls the default action of the editor when invoking 'Go to Declaration' for two or more declaration results 
        /// </summary>
        [JsonPropertyName("multipleDeclarations"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public string MultipleDeclarations { get; set; } = default!;

        /// <summary>
        /// This setting controls the default action of the editor when invoking 'Go to Implementation' for two or more definition results 
        /// </summary>
        [JsonPropertyName("multipleImplementations"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public string MultipleImplementations { get; set; } = default!;

        /// <summary>
        /// This setting controls the default action of the editor when invoking 'Go to References' for two or more reference results 
        /// </summary>
        [JsonPropertyName("multipleReferences"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public string MultipleReferences { get; set; } = default!;

        /// <summary>
        /// This setting will show the references of the other action(s) that are invoked
        /// </summary>
        [JsonPropertyName("alternativeDefinitionCommand"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public string AlternativeDefinitionCommand { get; set; } = default!;

        /// <summary>
        /// For the Go to Type, this setting will show the references of the other action(s) that are invoked
        /// </summary>
        [JsonPropertyName("alternativeTypeDefinitionCommand"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public string AlternativeTypeDefinitionCommand { get; set; } = default!;

        /// <summary>
        /// For the Go to Declaration, this setting will show the references of the other action(s) that are invoked
        /// </summary>
        [JsonPropertyName("alternativeDeclarationCommand"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public string AlternativeDeclarationCommand { get; set; } = default!;

        /// <summary>
        /// For the Go to Implementation, this setting will show the references of the other action(s) that are invoked
        /// </summary>
        [JsonPropertyName("alternativeImplementationCommand"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public string AlternativeImplementationCommand { get; set; } = default!;

        /// <summary>
        /// For the Go to Reference, this setting will show the references of the other action(s) that are invoked
        /// </summary>
        [JsonPropertyName("alternativeReferenceCommand"), JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public string AlternativeReferenceCommand { get; set; } = default!;
    }
}
