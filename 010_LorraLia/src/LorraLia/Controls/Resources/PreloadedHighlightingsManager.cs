/*
 * Builds one process-wide set of AvalonEdit syntax highlightings when the type is first used. The
 * static constructor parses the SQL definition from XML, keeps it in sqlHighlighting, and passes
 * the collected list to the single Instance. If parsing fails, the error is logged and Instance is
 * still created, with an empty list.
 */
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Xml;
using ICSharpCode.AvalonEdit.Highlighting;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Controls.Resources;

public partial class PreloadedHighlightingsManager : DisposableReactiveObjectWithLogger
{
    /// <summary>
    /// Stays null when the static constructor fails to load the definition.
    /// </summary>
    private static readonly IHighlightingDefinition sqlHighlighting;
    static PreloadedHighlightingsManager()
    {
        var highlightingList = new ConcurrentBag<IHighlightingDefinition>();
        try
        {
            var mySqlHighlighter = LoadFromXml(AvalonHighlighters.Sql);
            sqlHighlighting = mySqlHighlighter;
            highlightingList.Add(mySqlHighlighter);
        }
        catch (Exception e)
        {
            Log.Instance.Error($"Failed to initialize MySQL highlighting: {e}");
        }

        Instance = new PreloadedHighlightingsManager(highlightingList);
    }
    
    public static PreloadedHighlightingsManager Instance { get; }

    public IReadOnlyObservableCollection<IHighlightingDefinition> Highlightings { get; }

    public IEnumerable<string> GetAvailableHighlightings()
    {
        lock (Instance.Highlightings)
        {
            // Locks and reads the shared Instance rather than this object, and copies the names
            // into an array so that callers never enumerate the live collection.
            return Instance.Highlightings.Select(x => x.Name).ToArray();
        }
    }

    public static IHighlightingDefinition LoadFromXml([NotNull] string xml)
    {
        if (xml == null)
        {
            throw new ArgumentNullException(nameof(xml));
        }

        using var stream = new MemoryStream(System.Text.ASCIIEncoding.UTF8.GetBytes(xml), false);
        using (var reader = new XmlTextReader(stream))
        {
            // A null resolver stops the reader from fetching external references that the XML
            // names.
            reader.XmlResolver = null;
            return HighlightingLoader.Load(reader, HighlightingManager.Instance);
        }
    }
}
