/*
 * Builds a string of HTML: a body element wrapping numbered div elements with random numbers.
 */
using System;
using System.Linq;
using System.Text;

namespace LorraLia.Blazor.Controls;

public static class RandomHtmlGenerator
{
    /// <summary>
    /// Defaults to 100 div entries.
    /// </summary>
    public static string GenerateRandomHtml() => GenerateRandomHtml(100);
    
    /// <summary>
    /// A zero or negative count gives just "&lt;body&gt;&lt;/body&gt;".
    /// </summary>
    public static string GenerateRandomHtml(int numberOfEntities)
    {
        var random = new Random();

        // Create a new HTML document
        var builder = new StringBuilder();
        builder.Append("<body>");

        // Generate random HTML
        for (int i = 0; i < numberOfEntities; i++)
        {
            builder.Append("<div id=\"random_" + i + "\">");
            // random.Next(1000) yields 0 to 999, e.g. "Random div 3 742".
            builder.Append("Random div " + i + " " + random.Next(1000));
            builder.Append("</div>");
        }

        builder.Append("</body>");

        // Convert the document to a string
        return builder.ToString();
    }
}
