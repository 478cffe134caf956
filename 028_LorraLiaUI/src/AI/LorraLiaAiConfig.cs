/*
 * Holds the saved settings for the AI feature: the session and authentication choices, feature
 * switches, port numbers, a list of model profiles, and a nested block of test-only mock settings.
 * Newtonsoft.Json's StringEnumConverter writes both enum properties as member names, so renaming a
 * member changes what saved files must contain. Only the top-level record carries a Version, which
 * starts at 8.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TordaLor.Modularity;

namespace LorraLia.UI.AI;

public sealed record LorraLiaAiConfig : IPoeEyeConfigVersioned
{
    [JsonConverter(typeof(StringEnumConverter))]
    public LorraLiaAiSessionKind SessionKind { get; set; } = LorraLiaAiSessionKind.Codex;

    /// <summary>
    /// There is no initializer, so a new config starts at the enum's zero-valued member; like
    /// SessionKind, it is stored by name.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public LorraLiaAiAuthenticationMode AuthenticationMode { get; set; }

    public bool EnableKnowledgeBase { get; set; }

    public string DocsRepositoryUri { get; set; } = "https://git.example/docs/LorraLia-Docs";

    public string DocsPath { get; set; }

    public bool EnableArtifactStore { get; set; } = true;

    public bool EnableIdeContext { get; set; } = true;

    public bool ShowProfileSelector { get; set; } = true;

    public int McpPort { get; set; } = 6008;

    public bool EnableMcpOnStartup { get; set; }

    public bool EnableAutomation { get; set; }

    public int BrowserDebugPort { get; set; } = 9222;

    /// <summary>
    /// The initializer supplies three starting profiles. Only the third sets Endpoint, ApiType,
    /// ReasoningEffort and an 8192-token limit, and it turns function calling off. Unless the
    /// serializer is configured otherwise, Newtonsoft.Json adds loaded profiles to this pre-filled
    /// list rather than replacing it.
    /// </summary>
    public List<LorraLiaAiProfileConfig> Profiles { get; set; } = new()
    {
        new LorraLiaAiProfileConfig
        {
            DisplayName = "OpenAI Codex Account",
            Provider = "openai-codex",
            ModelId = "gpt-5.1-codex",
            SupportsFunctionCalling = true
        },
        new LorraLiaAiProfileConfig
        {
            DisplayName = "OpenAI API Profile",
            Provider = "openai",
            ModelId = "gpt-5.1",
            SupportsFunctionCalling = true
        },
        new LorraLiaAiProfileConfig
        {
            DisplayName = "Local LLM",
            Provider = "openai-compatible",
            ModelId = "local-model",
            Endpoint = "http://localhost:11434/v1",
            ApiType = "completions",
            SupportsFunctionCalling = false,
            ReasoningEffort = "medium",
            MaxContextTokens = 8192
        }
    };

    /// <summary>
    /// Created up front so the mock settings can be read even when no E2E block was saved.
    /// </summary>
    public LorraLiaAiE2EConfig E2E { get; set; } = new();

    public int Version { get; set; } = 8;
}

public sealed record LorraLiaAiProfileConfig
{
    public string DisplayName { get; set; } = "New Profile";

    public string Provider { get; set; } = "openai";

    public string ModelId { get; set; } = "gpt-5.1";

    public string Endpoint { get; set; }

    public string ApiKeyRef { get; set; }

    public bool SupportsFunctionCalling { get; set; } = true;

    public string OrganizationId { get; set; }

    public string ApiType { get; set; }

    public string ReasoningEffort { get; set; }

    /// <summary>
    /// Nullable so that a profile can leave the token limit unset.
    /// </summary>
    public int? MaxContextTokens { get; set; }
}

public sealed record LorraLiaAiE2EConfig
{
    public bool EnableMockCodexAuthentication { get; set; }

    public bool MockCodexAuthenticationStartsLoggedIn { get; set; } = true;

    public string MockCodexAccountDisplay { get; set; } = "Mock Codex Account";
}
