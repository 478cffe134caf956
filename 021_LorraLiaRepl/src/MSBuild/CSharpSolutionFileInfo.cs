/*
 * Reads and writes text solution files as an immutable record of a format version, a preamble,
 * projects and global sections. LoadFrom buffers every line into a queue that the private parse
 * helpers share. The header is checked first, then preamble lines are collected, then Project and
 * Global blocks are consumed, each pulling its own sections and key-value lines from the same
 * queue. Lines outside those blocks, such as EndProject or EndGlobal, are dropped.
 * GenerateSolutionFileContent renders the record back in the same layout for all three save
 * methods.
 */
using System.Collections.Immutable;
using System.Text;
using System.Text.RegularExpressions;

namespace LorraLia.Repl.MSBuild;

internal sealed partial record CSharpSolutionFileInfo
{
    /// <summary>
    /// CsharpProjects and FolderProjects compare each project's ProjectTypeId against these;
    /// projects of any other type appear only in Projects.
    /// </summary>
    public static readonly Guid CsharpSolutionProjectTypeId = Guid.Parse("FAE04EC0-301F-11D3-BF4B-00C04F79EFBC");
    public static readonly Guid AdditionalFolderSolutionProjectTypeId = Guid.Parse("2150E333-8FDC-42A3-9474-1A3956D46DE8");
    
    private static readonly Regex ProjectHeaderParser = CreateProjectHeaderParser();
    private static readonly Regex SolutionFormatParser = CreateSolutionFormatHeaderParser();
    private static readonly Regex KvpParser = CreateKvpParser();
    private static readonly Regex SectionParser = CreateSectionParser();
    
    /// <summary>
    /// Used only for objects built directly; LoadFrom replaces it with the version captured from
    /// the file header.
    /// </summary>
    public string FormatVersion { get; init; } = "12.00";

    //by default we don't care about preambula, just copy default one
    public string Prefix { get; init; } = "# Visual Studio Version 17\r\nVisualStudioVersion = 17.0.31903.185\r\nMinimumVisualStudioVersion = 10.0.40219.1";

    /// <summary>
    /// Empty by default, so a new instance saves just the header line and the trimmed Prefix, with
    /// no trailing newline.
    /// </summary>
    public ImmutableArray<CSharpSolutionProjectInfo> Projects { get; init; } = ImmutableArray<CSharpSolutionProjectInfo>.Empty;
    public ImmutableArray<CSharpSolutionGlobalSection> Global { get; init; } = ImmutableArray<CSharpSolutionGlobalSection>.Empty;

    /// <summary>
    /// Filtered anew on every access, keeping the order the projects have in Projects.
    /// </summary>
    public ImmutableArray<CSharpSolutionProjectInfo> CsharpProjects => Projects.Where(x => x.ProjectTypeId == CsharpSolutionProjectTypeId).ToImmutableArray();
    public ImmutableArray<CSharpSolutionProjectInfo> FolderProjects => Projects.Where(x => x.ProjectTypeId == AdditionalFolderSolutionProjectTypeId).ToImmutableArray();

    public string SaveToString()
    {
        return GenerateSolutionFileContent(this);
    }
    
    /// <summary>
    /// Disposing the StreamWriter also closes the caller's stream, so output is closed when this
    /// returns.
    /// </summary>
    public void Save(Stream output)
    {
        var data = GenerateSolutionFileContent(this);
        using var rd = new StreamWriter(output);
        rd.Write(data);
    }
    
    public void Save(FileInfo file)
    {
        var data = GenerateSolutionFileContent(this);
        File.WriteAllText(file.FullName, data);
    }

    /// <summary>
    /// Checks for null and existence before opening, so a missing file surfaces as
    /// FileNotFoundException naming the full path.
    /// </summary>
    public static CSharpSolutionFileInfo LoadFrom(FileInfo file)
    {
        if (file == null)
        {
            throw new ArgumentNullException(nameof(file));
        }

        if (!file.Exists)
        {
            throw new FileNotFoundException($"Solution file not found: {file.FullName}");
        }

        using (var fileStream = file.OpenRead())
        {
            return LoadFrom(fileStream);
        }
    }
    
    /// <summary>
    /// The header must be the first non-blank line. Preamble lines follow until a blank, Project or
    /// Global line, or a line that is neither key-value nor comment. The rest is scanned for
    /// Project and Global blocks. A malformed header, project or section throws FormatException.
    /// </summary>
    public static CSharpSolutionFileInfo LoadFrom(Stream input)
    {
        if (input == null)
        {
            throw new ArgumentNullException(nameof(input));
        }

        var projects = new List<CSharpSolutionProjectInfo>();
        var unprocessedLines = new Queue<string>();
        string line;
        {
            // The inner block disposes the reader, which also closes input, before parsing starts;
            // lines are queued untrimmed.
            using var rd = new StreamReader(input);
            while ((line = rd.ReadLine()) != null)
            {
                unprocessedLines.Enqueue(line);
            }
        }

        // Leading blank lines are skipped so the header may follow them; a file of only blank
        // lines leaves the queue empty and throws below.
        while (TryPeekTrim(unprocessedLines, out line) && string.IsNullOrWhiteSpace(line))
        {
            unprocessedLines.Dequeue();
        }

        if (unprocessedLines.Count == 0)
        {
            throw new FormatException($"Failed to read file - it seems empty");
        }
        
        var firstLine = unprocessedLines.Dequeue();
        if (string.IsNullOrWhiteSpace(firstLine))
        {
            throw new FormatException($"Failed to read file format - nothing to read");
        }

        var matchSolutionFormat = SolutionFormatParser.Match(firstLine);
        if (!matchSolutionFormat.Success)
        {
            throw new FormatException($"Failed to read file format from line {firstLine}");
        }

        var sb = new StringBuilder();
        var solutionFormatVersion = matchSolutionFormat.Groups["solutionFormatVersion"].Value;
        while (TryPeekTrim(unprocessedLines, out line))
        {
            // A blank line fails both the key-value and the # test. So a blank line right after
            // VisualStudioVersion = 17.0 ends the preamble there, and any preamble lines after it
            // are ignored by the loop below.
            if (line.StartsWith("Project") || line.StartsWith("Global") || !KvpParser.Match(line).Success && !line.StartsWith("#"))
            {
                break;
            }

            // Peeked lines are trimmed, so stored preamble lines lose their indentation.
            sb.AppendLine(line);
            unprocessedLines.Dequeue();
        }

        var globalSections = new List<CSharpSolutionGlobalSection>();
        while (TryDequeueTrim(unprocessedLines, out line))
        {
            if (string.IsNullOrWhiteSpace(line))
            {
                //skip empty lines in between
                continue;
            }
            
            // Any other non-blank line is ignored here, including EndProject and EndGlobal left in
            // the queue by the helpers. Ignored lines include a GlobalSection outside a Global
            // block.
            if (line.StartsWith("Project"))
            {
                ParseProject(line, unprocessedLines, projects);
            }
            else if (line == "Global")
            {
                ParseGlobal(line, unprocessedLines, globalSections);
            }
        }
            
        return new CSharpSolutionFileInfo
        {
            Projects = projects.ToImmutableArray(),
            Global = globalSections.ToImmutableArray(),
            FormatVersion = solutionFormatVersion,
            Prefix = sb.ToString()
        };
    }

    /// <summary>
    /// Consumes consecutive GlobalSection blocks right after the Global line; the first line not
    /// starting with GlobalSection stays queued for LoadFrom's loop.
    /// </summary>
    private static void ParseGlobal(string firstLine, Queue<string> unprocessedLines, List<CSharpSolutionGlobalSection> globalSections)
    {
        while (TryPeekTrim(unprocessedLines, out var line) && line.StartsWith("GlobalSection"))
        {
            ParseSection(unprocessedLines, "GlobalSection", globalSections);
        }
    }

    /// <summary>
    /// Reads type id, name, path and id from the header, then any ProjectSection blocks that
    /// directly follow. A project with no sections gets an empty Sections array.
    /// </summary>
    private static void ParseProject(string firstLine, Queue<string> unprocessedLines, List<CSharpSolutionProjectInfo> projects)
    {
        var matchProject = ProjectHeaderParser.Match(firstLine);
        if (!matchProject.Success)
        {
            throw new FormatException($"Failed to parse project: {firstLine}");
        }
        // The pattern accepts any word characters and dashes, so text such as ABC passes the regex
        // but makes Guid.Parse throw FormatException.
        var projectTypeId = Guid.Parse(matchProject.Groups["projectTypeGuid"].Value);
        var projectName = matchProject.Groups["projectName"].Value;
        var projectPath = matchProject.Groups["projectPath"].Value;
        var id = Guid.Parse(matchProject.Groups["projectGuid"].Value);

        var projectSections = new List<CSharpSolutionProjectSection>();
        while (TryPeekTrim(unprocessedLines, out var line) && line.StartsWith("ProjectSection"))
        {
            ParseSection(unprocessedLines, "ProjectSection", projectSections);
        }
            
        projects.Add(new CSharpSolutionProjectInfo
        {
            Name = projectName,
            FilePath = projectPath,
            Id = id,
            ProjectTypeId = projectTypeId,
            Sections = projectSections.ToImmutableArray(),
        });
    }
    
    private static bool TryDequeueTrim(Queue<string> lines, out string line)
    {
        if (!lines.TryDequeue(out line!))
        {
            return false;
        }

        line = line.Trim();
        return true;
    } 
    
    /// <summary>
    /// Returns a trimmed copy of the next line without removing it; the queued string keeps its
    /// whitespace.
    /// </summary>
    private static bool TryPeekTrim(Queue<string> lines, out string line)
    {
        if (!lines.TryPeek(out line!))
        {
            return false;
        }

        line = line.Trim();
        return true;
    }
    
    /// <summary>
    /// Consumes one section: the header line, then key-value lines up to and including the line
    /// starting with End plus sectionBegin, for example EndGlobalSection. A blank line inside a
    /// section fails the key-value pattern and throws. Without an end line, every remaining line is
    /// read as a key-value pair.
    /// </summary>
    private static void ParseSection<T>(Queue<string> unprocessedLines, string sectionBegin, ICollection<T> projectSections)
        where T : CSharpSolutionSection, new()
    {
        var line = unprocessedLines.Dequeue();
        var match = SectionParser.Match(line);
        if (!match.Success)
        {
            throw new FormatException($"Failed to parse section: {line}");
        }
            
        var sectionType = match.Groups["sectionType"].Value;
        // Callers only get here after a StartsWith check, so this mainly rejects longer words:
        // GlobalSectionX(Name) = value passes that check but captures GlobalSectionX and throws.
        if (!string.Equals(sectionType, sectionBegin))
        {
            throw new FormatException($"Failed to parse section - type mismatch, expected {sectionBegin}, got {sectionType}: {line}");
        }
        var name = match.Groups["sectionName"].Value;
        var value = match.Groups["sectionValue"].Value;
            
        var kvps = new List<CSharpSolutionKvp>();
        var sectionEnd = $"End{sectionBegin}";
        while (TryDequeueTrim(unprocessedLines, out line) && !line.StartsWith(sectionEnd))
        {
            var kvpMatch = KvpParser.Match(line);
            if (!kvpMatch.Success)
            {
                throw new FormatException($"Failed to parse section kvp: {line}");
            }
                
            // Names are trimmed because the name pattern also accepts spaces. In Debug|Any CPU =
            // Debug|Any CPU, the name group greedily ends with the space before =, which Trim
            // removes.
            kvps.Add(new CSharpSolutionKvp
            {
                Name = kvpMatch.Groups["name"].Value.Trim(),
                Value = kvpMatch.Groups["value"].Value.Trim(),
            });
        }
            
        // Only Name, Value and Values are set; the sectionBegin text itself is not passed to the
        // new section.
        projectSections.Add(new T
        {
            Name = name,
            Value = value,
            Values = kvps.ToImmutableArray(),
        });
    }

    /// <summary>
    /// Writes the header, then the trimmed prefix, then each project with tab-indented sections and
    /// double-tab values, then the Global block. GUIDs are written in braces and upper case, and
    /// the text ends at EndGlobal with no trailing newline.
    /// </summary>
    private static string GenerateSolutionFileContent(CSharpSolutionFileInfo solutionFileInfo)
    {
        TextWriter output = new StringWriter();
        output.WriteLine($"Microsoft Visual Studio Solution File, Format Version {solutionFileInfo.FormatVersion}");

        if (!string.IsNullOrWhiteSpace(solutionFileInfo.Prefix)) {
            // The prefix is trimmed and written without a trailing newline. The newline before the
            // first project or the Global block comes from the check below.
            output.Write(solutionFileInfo.Prefix.Trim());
        }

        // Ends the prefix line before the blocks; with a blank Prefix this instead leaves an empty
        // line after the header.
        if (solutionFileInfo.Projects.Any() || solutionFileInfo.Global.Length > 0) {
            output.WriteLine();
        }
        foreach (var project in solutionFileInfo.Projects)
        {
            output.WriteLine($"Project(\"{{{project.ProjectTypeId.ToString().ToUpperInvariant()}}}\") = \"{project.Name}\", \"{project.FilePath}\", \"{{{project.Id.ToString().ToUpperInvariant()}}}\"");
            foreach (var projectSection in project.Sections)
            {
                output.WriteLine($"\t{projectSection.SectionType}({projectSection.Name}) = {projectSection.Value}");
                foreach (var projectSectionValue in projectSection.Values)
                {
                    output.WriteLine($"\t\t{projectSectionValue.Name} = {projectSectionValue.Value}");
                }
                output.WriteLine($"\t{projectSection.EndSectionType}");
            }
            output.WriteLine("EndProject");
        }

        if (solutionFileInfo.Global.Length > 0)
        {
            output.WriteLine("Global");
            foreach (var globalSection in solutionFileInfo.Global)
            {
                output.WriteLine($"\t{globalSection.SectionType}({globalSection.Name}) = {globalSection.Value}");
                foreach (var globalSectionValue in globalSection.Values)
                {
                    output.WriteLine($"\t\t{globalSectionValue.Name} = {globalSectionValue.Value}");
                }
                output.WriteLine($"\t{globalSection.EndSectionType}");
            }
            output.Write($"EndGlobal");
        }

        return output.ToString()!;
    }

    /// <summary>
    /// Project names and paths are limited to word characters, whitespace, dots, dashes and slashes.
    /// </summary>
    [GeneratedRegex("Project\\s*\\(\\s*\\\"\\s*\\{\\s*(?'projectTypeGuid'[\\w\\-]+)\\s*}\\s*\\\"\\s*\\)\\s*\\=\\s*\\\"(?'projectName'[\\w\\.\\-\\s]+)\\\"\\s*\\,\\s*\\\"(?'projectPath'[\\w\\\\.\\/\\-\\s]+)\\\"\\s*\\,\\s*\\\"\\s*\\{\\s*(?'projectGuid'[\\w\\-]+)\\s*\\}\\s*\\\"", RegexOptions.IgnoreCase | RegexOptions.Compiled)]
    private static partial Regex CreateProjectHeaderParser();

    /// <summary>
    /// Anchored to the whole line and case-insensitive; for Microsoft Visual Studio Solution File,
    /// Format Version 12.00 the captured version is 12.00.
    /// </summary>
    [GeneratedRegex("^\\s*Microsoft\\s*Visual\\s*Studio\\s*Solution\\s*File\\s*,\\s*Format\\s*Version\\s*(?'solutionFormatVersion'[\\d\\.]+)\\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled)]
    private static partial Regex CreateSolutionFormatHeaderParser();

    /// <summary>
    /// Type, name and value must each be word characters only. GlobalSection(SolutionProperties) =
    /// preSolution matches, but a value containing a space or dash does not.
    /// </summary>
    [GeneratedRegex("^\\s*(?'sectionType'[\\w]+)\\s*\\(\\s*(?'sectionName'[\\w]+)\\s*\\)\\s*\\=\\s*(?'sectionValue'[\\w]+)\\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled)]
    private static partial Regex CreateSectionParser();

    /// <summary>
    /// Not anchored, and the name cannot contain =, so in a = b = c the name is a and the value is
    /// b = c. A line without = never matches.
    /// </summary>
    [GeneratedRegex("\\s*(?'name'[\\w\\\\\\/\\.\\,\\|\\;\\&\\s\\-\\{\\}\\[\\]\\(\\)]+)\\s*\\=\\s*(?'value'.*)", RegexOptions.IgnoreCase | RegexOptions.Compiled)]
    private static partial Regex CreateKvpParser();
}
