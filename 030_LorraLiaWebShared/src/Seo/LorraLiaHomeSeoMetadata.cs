/*
 * Fixed SEO text for the home page, plus helpers that build an absolute social image URL and a
 * schema.org SoftwareApplication JSON-LD object from the site's base URI.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace LorraLia.Web.Shared.Seo;

public static class LorraLiaHomeSeoMetadata
{
    public const string Title = "LorraLia | Computer Vision and Automation Platform";
    public const string Description =
        "LorraLia combines computer vision, neural networks, scripting, and input automation to build reliable gaming and desktop workflows.";
    public const string SocialImagePath = "assets/img/msedge_pPcJJurhNz.webp";
    public const string SocialImageAlt = "LorraLia automation platform preview";

    public static string GetSocialImageUrl(Uri baseUri)
    {
        // The relative path resolves by standard URI rules: a base ending in /app/ keeps the app
        // segment in the result, while a base ending in /app drops it.
        return new Uri(baseUri, SocialImagePath).ToString();
    }

    public static string BuildStructuredDataJson(Uri baseUri)
    {
        var structuredData = new Dictionary<string, object>
        {
            ["@context"] = "https://schema.org",
            ["@type"] = "SoftwareApplication",
            ["name"] = "LorraLia",
            ["description"] = Description,
            ["url"] = baseUri.ToString(),
            ["image"] = GetSocialImageUrl(baseUri),
            ["applicationCategory"] = "UtilitiesApplication",
            ["operatingSystem"] = "Windows"
        };
        // Dictionary keys are written verbatim, so @context and @type keep the names that JSON-LD
        // expects.
        return JsonSerializer.Serialize(structuredData);
    }
}
