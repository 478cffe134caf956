using System.CodeDom.Compiler;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.Loader;
using System.Security.Cryptography;
using LorraLia.Loader.Shared;
using LorraLia.Loader.Shared.Api;
using LorraLia.Repl.MSBuild;
using LorraLia.Repl.Scaffolding;
using JetBrains.Annotations;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Editing;
using Microsoft.CodeAnalysis.FindSymbols;
using Microsoft.CodeAnalysis.Host.Mef;
using Microsoft.CodeAnalysis.Options;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualBasic.CompilerServices;
using NuGet.Versioning;
using TordaLor.IO;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Visitors;

internal sealed partial class AuraScriptSerializerVisitor : AuraScriptVisitorBase
{
    public static readonly string ReadMeFileName = "README.md";

    private static readonly IFluentLog Log = typeof(AuraScriptSerializerVisitor).PrepareLogger();
        
    public AuraScriptSerializerVisitor(
        DocumentId scriptDocumentId, 
        ProjectId containerProjectId, 
        AuraScriptArgs scriptArgs, 
        string uniqueAssemblyId)
    {
        ScriptDocumentId = scriptDocumentId;
        ContainerProjectId = containerProjectId;
        ScriptArgs = scriptArgs;
        UniqueAssemblyId = uniqueAssemblyId;
    }
        
    public DocumentId ScriptDocumentId { get; }

    public ProjectId ContainerProjectId { get; }

    public AuraScriptArgs ScriptArgs { get; }

    public string UniqueAssemblyId { get; }

    public override async Task<Solution> SaveToFileSystemAsync(
        Solution solution, 
        DirectoryInfo targetDir)
    {
        if (!Directory.Exists(targetDir.FullName))
        {
            Directory.CreateDirectory(targetDir.FullName);
        }

        var scriptProject = solution.GetProjectOrThrow(ScriptDocumentId.ProjectId);
        var containerProject = solution.GetProjectOrThrow(ContainerProjectId);

        var projectWithDependencies = scriptProject
            .GetProjectWithDependencies()
            .Except(new [] {containerProject})
            .ToImmutableArray();
        foreach (var project in projectWithDependencies)
        {
            var projectFilePath = GetProjectFile(targetDir, project);
            var projectDir = projectFilePath.Directory!;
                
            await SaveProjectToDirectory(project, targetDir).ConfigureAwait(false);
            await SaveProjectFilesToDirectory(project, projectDir, ScriptArgs.HostObjectType).ConfigureAwait(false);
            await SaveReadme(projectFilePath, project).ConfigureAwait(false);
        }

        foreach (var project in projectWithDependencies)
        {

            var projectFilePath = GetProjectFile(targetDir, project);
            var projectRoot = Microsoft.Build.Construction.ProjectRootElement.Open(projectFilePath.FullName);
            Log.Debug($"Loading project file from {projectFilePath}, project: {project}");
            if (projectRoot == null)
            {
                throw new ArgumentException($"Failed to open the project @ {projectFilePath} (exists: {projectFilePath.Exists})");
            }
                    
            var projectDependencies = project
                .GetProjectDependencies()
                .Except(new [] {containerProject})
                .ToImmutableArray();
            if (!projectDependencies.Any())
            {
                Log.Debug($"Project {project} does not have dependencies, skipping it");
                continue;
            }
            Log.Debug($"Project {project} has {projectDependencies.Length} dependencies:\n\t{projectDependencies.Select(x => new {x.Id, x.Name}).DumpToTable("\n\t")}");
            Microsoft.Build.Construction.ProjectItemGroupElement? itemGroup = null;
            foreach (var dependencyProject in projectDependencies)
            {
                var dependencyFile = GetProjectFile(targetDir, dependencyProject);
                if (!dependencyFile.Exists)
                {
                    throw new FileNotFoundException($"Dependency project not found @ {dependencyFile}");
                }
                var relativeProjectPath = Path.GetRelativePath(projectFilePath.DirectoryName!, dependencyFile.FullName);
                if (projectRoot.Items.Any(x => x.ItemType == "ProjectReference" && string.Equals(x.Include, relativeProjectPath, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                (itemGroup ??= projectRoot.AddItemGroup()).AddItem("ProjectReference", relativeProjectPath);
            }
                    
            Log.Debug($"Saving changes back to {projectFilePath}");
            projectRoot.Save(projectFilePath.FullName);
        }
                    
        var scriptProjectDir = GetProjectFile(targetDir, scriptProject).Directory;
        await SaveProjectFilesToDirectory(containerProject, scriptProjectDir!, ScriptArgs.HostObjectType).ConfigureAwait(false);
            
        
        var solutionFilePath = Path.Combine(targetDir.FullName, scriptProject.Name + ".sln");
        var solutionFile = File.Exists(solutionFilePath) 
            ? CSharpSolutionFileInfo.LoadFrom(new FileInfo(solutionFilePath))
            : new CSharpSolutionFileInfo();

        var solutionProject = projectWithDependencies
            .Select(project => new CSharpSolutionProjectInfo
            {
                Id = project.Id.Id,
                Name = project.Name,
                FilePath = Path.GetRelativePath(targetDir.FullName, GetProjectFile(targetDir, project).FullName),
                ProjectTypeId = CSharpSolutionFileInfo.CsharpSolutionProjectTypeId,
            }).ToImmutableArray()
            ;
        var globalSection = new[]
            {
                new CSharpSolutionGlobalSection
                {
                    Name = "SolutionConfigurationPlatforms",
                    Value = "preSolution",
                    Values = new[]
                    {
                        new CSharpSolutionKvp("Debug|Any CPU", "Debug|Any CPU"),
                        new CSharpSolutionKvp("Release|Any CPU", "Release|Any CPU"),
                    }.ToImmutableArray()
                },
                new CSharpSolutionGlobalSection()
                {
                    Name = "ProjectConfigurationPlatforms",
                    Value = "postSolution",
                    Values = projectWithDependencies.Select(project =>
                        new []
                        {
                            new CSharpSolutionKvp("{" + project.Id.Id.ToString().ToUpperInvariant() + "}.Debug|Any CPU.ActiveCfg", "Debug|Any CPU"),
                            new CSharpSolutionKvp("{" + project.Id.Id.ToString().ToUpperInvariant() + "}.Debug|Any CPU.Build.0", "Debug|Any CPU"),
                            new CSharpSolutionKvp("{" + project.Id.Id.ToString().ToUpperInvariant() + "}.Release|Any CPU.ActiveCfg", "Release|Any CPU"),
                            new CSharpSolutionKvp("{" + project.Id.Id.ToString().ToUpperInvariant() + "}.Release|Any CPU.Build.0", "Release|Any CPU"),
                        }).SelectMany(x => x).ToImmutableArray()
                },
            }.ToImmutableArray();

        var newSolutionFile = solutionFile with
        {
            Projects = solutionFile.Projects.Where(x => solutionProject.All(y => y.Id != x.Id)).Concat(solutionProject).ToImmutableArray(),
            Global = solutionFile.Global.Where(x => globalSection.All(y => y.Name != x.Name)).Concat(globalSection).ToImmutableArray(),
        };

        var newSolutionFileInfo = new FileInfo(solutionFilePath);
        newSolutionFile.Save(newSolutionFileInfo);
        return solution;
    }

    public override async Task<Solution> LoadFromFileSystemAsync(Solution solution, FileInfo solutionFile)
    {
        var scriptProject = solution.GetProjectOrThrow(ScriptDocumentId.ProjectId);
        var containerProject = solution.GetProjectOrThrow(ContainerProjectId);
        var projectWithDependencies = scriptProject
            .GetProjectWithDependencies()
            .Except(new [] {containerProject})
            .ToImmutableArray();

        var allProjects = projectWithDependencies.Select(x => x.Id).ToArray();
        var projectMappings = CsharpProjectMapper.MapProjectsOrThrow(solution, solutionFile, allProjects);

        var finalSolution = solution;
        foreach (var projectMapping in projectMappings.Select(x => x.Value))
        {
            if (projectMapping.ResolvedProject == null)
            {
                continue;
            }

            var projectFile = projectMapping.ProjectFile;
                
            // saved project might override script project (overwriting source code, name, assembly name, meta info)
            // in this case we need to add container project (from template)
            // can't just use it, as it lacks some info needed by compiler/analyer (exports list, other refs)
            var project = projectMapping.ResolvedProject;
            if (project.IsSubmission)
            {
                Log.Debug($"Project @ {projectFile.FullName} seems to be a submission(script), found counterpart: {new {project.Id, project.Name, project.AssemblyName}}");
                // project is script, it's original container(ScriptProject.ProjectReference) should NOT be provided inside
                // it is expected to be ContainerProject, which we MUST find
                var references = project.ProjectReferences
                    .Select(x => solution.GetProjectOrThrow(x.ProjectId))
                    .Where(x => x.Name.StartsWith(project.Name))
                    .ToArray();

                if (references.Length != 1)
                {
                    if (references.Length == 0)
                    {
                        Log.Warn($"Expected to find container for script project {project.Id}, got nothing:\n\t{solution.Projects.Select(x => new {x.Id, x.Name}).DumpToTable("\n\t")}");
                        throw new ArgumentException($"Expected to find container for script project {project.Id}, got nothing");
                    }
                    Log.Warn($"Expected to find container for script project {project.Id}, got more than one:\n\t{references.Select(x => new {x.Id, x.Name}).DumpToTable("\n\t")}");
                    throw new ArgumentException($"Expected to find container for script project {project.Id}, got more than one, please report");
                }
                var referencedContainerProject = references[0];
                    
                Log.Debug($"Script container: {new {referencedContainerProject.Id, referencedContainerProject.Name, referencedContainerProject.AssemblyName}}");
                finalSolution = await SyncScriptProject(projectFile, finalSolution, project.Id).ConfigureAwait(false);
                finalSolution = await SyncContainerProject(projectFile, finalSolution, referencedContainerProject.Id).ConfigureAwait(false);
                finalSolution = await SyncProjectNamespace(projectMapping.ProjectFileInfo, finalSolution, project.Id).ConfigureAwait(false);
                finalSolution = await SyncProjectNamespace(projectMapping.ProjectFileInfo, finalSolution, referencedContainerProject.Id).ConfigureAwait(false);
                finalSolution = await SyncProjectName(
                    projectMapping.ProjectFileInfo, 
                    finalSolution,
                    project.Id,
                    referencedContainerProject.Id,
                    UniqueAssemblyId).ConfigureAwait(false);
            }
            else
            {
                finalSolution = await SyncContainerProject(projectFile, finalSolution, project.Id).ConfigureAwait(false);
                finalSolution = await SyncProjectNamespace(projectMapping.ProjectFileInfo, finalSolution, project.Id).ConfigureAwait(false);
            }
        }
                    
        return finalSolution;
    }

    private static async Task SaveProjectToDirectory(Project project, DirectoryInfo targetDir)
    {
        var projectFilePath = GetProjectFile(targetDir, project);
        var projectRoot = projectFilePath.Exists 
            ? Microsoft.Build.Construction.ProjectRootElement.Open(projectFilePath.FullName) 
            : Microsoft.Build.Construction.ProjectRootElement.Create();
        if (projectRoot == null)
        {
            throw new ArgumentException($"Failed to open the project @ {projectFilePath} (exists: {projectFilePath.Exists})");
        }

        projectRoot.Sdk = "Microsoft.NET.Sdk.Razor";
        var propertyGroup = projectRoot.PropertyGroups.FirstOrDefault(x => string.IsNullOrEmpty(x.Condition)) ?? projectRoot.AddPropertyGroup();

        propertyGroup.SetProperty("ProjectGuid", project.Id.Id.ToString().ToUpperInvariant());
        propertyGroup.SetProperty("TargetFramework", TargetFramework);
        propertyGroup.SetProperty("ImplicitUsings", "enable");
        propertyGroup.SetProperty("Nullable", "enable");
        propertyGroup.SetProperty("UseWPF", "true");
        propertyGroup.SetProperty("UseWindowsForms", "true");
        propertyGroup.SetProperty("OutputType", OutputType);

        if (project.CompilationOptions is CSharpCompilationOptions compilationOptions)
        {
            propertyGroup.SetProperty("AllowUnsafeBlocks", compilationOptions.AllowUnsafe.ToString());
        }

        if (!string.IsNullOrWhiteSpace(project.DefaultNamespace))
        {
            propertyGroup.SetProperty("DefaultNamespace", project.DefaultNamespace);
        }
            
        if (!projectRoot.Items.Any(x => x.ItemType == "FrameworkReference" && x.Include == FrameworkReference))
        {
            var itemGroup = projectRoot.AddItemGroup();
            itemGroup.AddItem("FrameworkReference", FrameworkReference);
        }

        Log.Info($"Saving the project file into file {projectFilePath.FullName} (exists: {projectFilePath.Exists})");
        projectRoot.Save(projectFilePath.FullName);
    }

    private static async Task SaveProjectFilesToDirectory(Project project, DirectoryInfo projectDir, Type? hostObjectType)
    {
        var projectDocuments = project.EnumerateTextDocuments().ToArray();
        Log.Info($"Saving following files into directory {projectDir.FullName}:\n\t{projectDocuments.Select(x => (x.Name, x.FilePath, x.Id)).DumpToTable("\n\t")}");
        foreach (var document in projectDocuments)
        {
            var documentPath = document.GetFilePath();
            if (string.IsNullOrEmpty(documentPath))
            {
                continue;
            }

            var adjustedPath = new OSPath(document.GetFilePath());
            if (adjustedPath.IsGeneratedFile())
            {
                continue;
            }

            Log.Info($"Saving document {(document.Name, document.FilePath, document.Id)}, calculated path: {adjustedPath}");
            if (string.IsNullOrEmpty(documentPath))
            {
                throw new ArgumentException($"Document {(document.Name, document.FilePath, document.Id)} does not have a valid file path");
            }

            var content = await document.GetTextAsync().ConfigureAwait(false);
            var fileName = string.Equals(documentPath, ScriptFileName) ? ScriptFileNameAlt : documentPath;
            var file = projectDir.GetFileInfo(fileName);
            if (!Directory.Exists(file.DirectoryName))
            {
                Directory.CreateDirectory(file.DirectoryName!);
            }

            await File.WriteAllTextAsync(file.FullName, content.ToString()).ConfigureAwait(false);
        }

        if (hostObjectType == null || !project.IsSubmission)
        {
            return;
        }
            
        var programStubFile = projectDir.GetSubdirectory(GeneratedFolderName).GetFileInfo("_Program.g.cs");
        var programStub = ScriptStubGenerator.GenerateProgramStub(hostObjectType);
        programStubFile.Directory!.Create();
        await File.WriteAllTextAsync(programStubFile.FullName, programStub).ConfigureAwait(false);
    }

    private static async Task SaveReadme(FileInfo sourceProjectFile, Project project)
    {
        var generatedFolder = sourceProjectFile.Directory!.GetSubdirectory(GeneratedFolderName);
        var readmeFile = generatedFolder.GetFileInfo(ReadMeFileName);
        if (!string.IsNullOrEmpty(readmeFile.DirectoryName) && !Directory.Exists(readmeFile.DirectoryName))
        {
            Directory.CreateDirectory(readmeFile.DirectoryName);
        }
        Log.Debug($"Writing README for project {project} @ {readmeFile.FullName}");

        var dependencies = project.GetProjectDependencies();
        var documents = project.Documents.Where(x => !IsGeneratedFile(x.GetFilePath())).ToImmutableArray();
        var readMeContent =
            $"# LorraLia *v{IEyeServerApi.ClientVersionAsString}*\r\n" +
            "This project was generated by the tool.\r\n" +
            "Do not change anything in this folder as its content will be re-generated during next Export and is ignored during Import.\r\n\r\n" +
            $"### Project *{project.Name}*\r\n" +
            $"Type: {(project.IsSubmission ? "Script" : "Library")}\r\n" +
            $"Id {project.Id}\r\n" +
            $"Language: {project.Language}\r\n\r\n" +
            $"### Dependencies:\r\n{(dependencies.Length <= 0 ? "None" : dependencies.Select(x => $"{x.Name} (Id {x.Id})").DumpToTable(Environment.NewLine))}\r\n\r\n" +
            $"### Documents:\r\n{(documents.Length <= 0 ? "None" : documents.Select(x => $"{new { x.Name, x.FilePath, x.Kind, FileType = x.GetFileType() }}").DumpToTable(Environment.NewLine))}";

        await File.WriteAllTextAsync(readmeFile.FullName, readMeContent).ConfigureAwait(false);
    }

    private static async Task<Solution> SyncScriptProject(
        FileInfo sourceProjectFile,
        Solution solution,
        ProjectId scriptProjectId)
    {
        Log.Debug($"Syncing script project {scriptProjectId} with project @ {sourceProjectFile}");
        var finalSolution = solution;
        var scriptProject = finalSolution.GetProjectOrThrow(scriptProjectId);
        if (!scriptProject.IsSubmission)
        {
            throw new ArgumentException($"Project {scriptProject.Name} must be a submission");
        }
        var scriptDocument = scriptProject.Documents.Where(IsScriptFile).First();
        Log.Debug($"Script document: {new {scriptDocument.Id, scriptDocument.Name, scriptDocument.FilePath}}");
            
        var dir = sourceProjectFile.Directory!;
        var filesToSearch = dir.GetFiles("*", SearchOption.TopDirectoryOnly).ToList();
        Log.Debug($"Folder @ {dir.FullName} contains following files:\n\t{filesToSearch.Select(x => x.FullName).DumpToTable("\n\t")}");
            
        var scriptFile = filesToSearch.Where(IsScriptFile).ToArray();
        if (scriptFile.Length > 1)
        {
            Log.Warn($"Expected exactly 1 script file named {ScriptFileNameAlt}, got: {scriptFile.Select(x => x.FullName).DumpToString()}");
            throw new ArgumentException($"Expected at most 1 script file named {ScriptFileNameAlt}, got {scriptFile.Length}: {scriptFile.Select(x => x.FullName).DumpToString()}");
        } else if (scriptFile.Length == 0)
        {
            Log.Warn($"Expected exactly 1 script file named {ScriptFileNameAlt}, got none in {scriptProject.Name}");
            throw new ArgumentException($"Expected exactly 1 script file named {ScriptFileNameAlt}, got none in {scriptProject.Name}");
        }

        var scriptFilePath = scriptFile[0];
        Log.Debug($"Loading script data from {scriptFilePath.FullName}");
        var scriptData = await File.ReadAllTextAsync(scriptFilePath.FullName).ConfigureAwait(false);
        var scriptDataSourceText = SourceText.From(scriptData);
        var documentText = await scriptDocument.GetTextAsync().ConfigureAwait(false);
        if (!documentText.ContentEquals(scriptDataSourceText))
        {
            finalSolution = scriptDocument.WithText(scriptDataSourceText).Project.Solution;
        }
        return finalSolution;
    }

    private static async Task<Solution> SyncProjectNamespace(
        CSharpProjectFileInfo projectFileInfo,
        Solution solution,
        ProjectId projectId)
    {
        var finalSolution = solution;
        var project = finalSolution.GetProjectOrThrow(projectId);
        if (!string.IsNullOrEmpty(projectFileInfo.RootNamespace) &&
            !string.Equals(project.DefaultNamespace,projectFileInfo.RootNamespace))
        {
            Log.Debug($"Updating Default namespace of project {project}: {project.DefaultNamespace} => {projectFileInfo.RootNamespace}");
            var newDocument = project.WithDefaultNamespace(projectFileInfo.RootNamespace);
            finalSolution = newDocument.Solution;
        }

        return finalSolution;
    }
        
    private static async Task<Solution> SyncProjectName(
        CSharpProjectFileInfo projectFileInfo,
        Solution solution,
        ProjectId scriptProjectId,
        ProjectId containerProjectId,
        string uniqueAssemblyId)
    {
        var finalSolution = solution;
        var project = finalSolution.GetProjectOrThrow(scriptProjectId);
        if (!string.IsNullOrEmpty(projectFileInfo.ProjectName) &&
            !string.Equals(project.Name, projectFileInfo.ProjectName))
        {
            Log.Debug($"Updating Name of Script project {project}: {project.Name} => {projectFileInfo.ProjectName}");
            finalSolution = finalSolution.WithScriptProjectName(projectFileInfo.ProjectName, scriptProjectId, uniqueAssemblyId);
            finalSolution = finalSolution.WithContainerProjectName(projectFileInfo.ProjectName, containerProjectId, uniqueAssemblyId);
        }

        return finalSolution;
    }
        
    private static async Task<Solution> SyncContainerProject(
        FileInfo sourceProjectFile,
        Solution solution,
        ProjectId containerProjectId)
    {
        Log.Debug($"Syncing container project {containerProjectId} with project @ {sourceProjectFile}");
            
        var dir = sourceProjectFile.Directory!;
            
        var localFiles = dir
            .GetFiles("*", SearchOption.AllDirectories)
            .Where(x => !IsScriptFile(x))
            .Where(x => !IsGeneratedFile(x))
            .Select(x =>
            {
                var filePath = new OSPath(Path.GetRelativePath(sourceProjectFile.DirectoryName!, x.FullName));
                var fileType = x.Extension.GetFileType();
                return new
                {
                    x.FullName,
                    FilePath = filePath,
                    FileType = fileType,
                    FileKind = fileType.ToDocumentKind(),
                    IsGenerated = filePath.IsGeneratedFile()
                };
            })
            .ToDictionaryWithThrow(x => x.FilePath, x => x);
        Log.Debug("Local (file-system) files:\n\t" + localFiles.DumpToTable("\n\t"));
            
        var remoteDocuments = solution.GetProjectOrThrow(containerProjectId)
            .EnumerateTextDocuments()
            .Where(x => !IsScriptFile(x))
            .Select(x =>
            {
                var filePath = new OSPath(x.GetFilePath());
                var fileType = x.GetFileType();
                return new
                {
                    Document = x,
                    FilePath = filePath,
                    FileType = fileType,
                    FileKind = fileType.ToDocumentKind(),
                    IsGenerated = filePath.IsGeneratedFile()
                };
            })
            .ToDictionaryWithThrow(x => x.FilePath, x => x);
        Log.Debug("Remote (solution) documents:\n\t" + remoteDocuments.DumpToTable("\n\t"));

        var filesToAdd = localFiles
            .Where(x => !remoteDocuments.ContainsKey(x.Key))
            .Where(x => !x.Value.IsGenerated)
            .Where(x => x.Value.FileType is 
                CodeFileType.CSharp or CodeFileType.VisualBasic 
                or CodeFileType.Json 
                or CodeFileType.Ini 
                or CodeFileType.Yaml 
                or CodeFileType.Text)
            .ToArray();
        Log.Debug(filesToAdd.Length != 0 ? 
            " Files to ADD:\n\t" + filesToAdd.Select(x => x.Value).DumpToTable("\n\t") : "Nothing to ADD");
        var filesToUpdate = localFiles
            .Where(x => remoteDocuments.ContainsKey(x.Key))
            .Where(x => !x.Value.IsGenerated)
            .ToArray();
        Log.Debug(filesToUpdate.Length != 0 ? 
            "Files to UPDATE:\n\t" + filesToUpdate.Select(x => x.Value).DumpToTable("\n\t") : "Nothing to UPDATE");
        var filesToRemove = remoteDocuments
            .Where(x => !localFiles.ContainsKey(x.Key))
            .Where(x => !x.Value.IsGenerated)
            .ToArray();
        Log.Debug(filesToRemove.Length != 0 ? 
            "Files to REMOVE:\n\t" + filesToRemove.Select(x => x.Value).DumpToTable("\n\t") : "Nothing to REMOVE");
            
            
        var finalSolution = solution;
            
        foreach (var (_, file) in filesToRemove)
        {
            Log.Debug($"Removing document {file.Document.Id} @ {file.FilePath}");
            finalSolution = file.FileKind switch
            {
                TextDocumentKind.Document => finalSolution.RemoveDocument(file.Document.Id),
                TextDocumentKind.AdditionalDocument => finalSolution.RemoveAdditionalDocument(file.Document.Id),
                _ => finalSolution,
            };
        }
            
        foreach (var (filePath, file) in filesToUpdate)
        {
            var content =  await File.ReadAllTextAsync(file.FullName).ConfigureAwait(false);
            if (IsGeneratedFile(content))
            {
                Log.Debug($"Skipping file {filePath} - content is code-generated");
                continue;
            }
            
            var documentToUpdate = remoteDocuments[filePath];
            var sourceText = SourceText.From(content);
            var old = await documentToUpdate.Document.GetTextAsync().ConfigureAwait(false);
            if (sourceText.ContentEquals(old))
            {
                Log.Debug($"Skipping file {filePath} - content is equal (by hash/equals) with {documentToUpdate.Document}");
                continue;
            }
            
            var changes = old.GetTextChanges(sourceText);
            if (changes.Count <= 0)
            {
                Log.Debug($"Skipping file {filePath} - content is equal (by list of changes) with {documentToUpdate.Document}");
                continue;
            }
                
            Log.Debug($"Updating document {documentToUpdate.Document}, current length: {old.Length}, new text length: {sourceText.Length}, changes: {changes.Count}");
            var amountToDump = Math.Min(10, changes.Count);
            Log.Debug($"Document changes, first {amountToDump} out of {changes.Count} @ {filePath}:\n\t{changes.Select(x => new {x.Span, NewText = x.NewText?.TakeMidChars(32)}).DumpToTable("\n\t")}");
            finalSolution = file.FileKind switch
            {
                TextDocumentKind.Document => finalSolution.WithDocumentText(documentToUpdate.Document.Id, sourceText),
                TextDocumentKind.AdditionalDocument => finalSolution.WithAdditionalDocumentText(documentToUpdate.Document.Id, sourceText),
                _ =>  finalSolution,
            };
        }
            
        foreach (var (_, file) in filesToAdd)
        {
            var content =  await File.ReadAllTextAsync(file.FullName).ConfigureAwait(false);
            if (IsGeneratedFile(content))
            {
                Log.Debug($"Skipping file {file.FilePath} - content is code-generated");
                continue;
            }
            
            var sourceText = SourceText.From(content);
            Log.Debug($"Adding new document(kind: {file.FileKind}), text length: {sourceText.Length}");
                
            var project = finalSolution.GetProjectOrThrow(containerProjectId);
            finalSolution = file.FileKind switch
            {
                TextDocumentKind.Document => project.AddDocument(file.FilePath.ToString(), sourceText).Project.Solution,
                TextDocumentKind.AdditionalDocument => project.AddAdditionalDocument(file.FilePath.ToString(), SourceText.From(content)).Project.Solution,
                _ => finalSolution,
            };
        }
            
        return finalSolution;
    }

    private static bool IsScriptFile(TextDocument document)
    {
        return IsScriptFile(document.GetFilePath());
    }
        
    private static bool IsScriptFile(string fileName)
    {
        return string.Equals(ScriptFileNameAlt, fileName, StringComparison.OrdinalIgnoreCase) ||
               string.Equals(ScriptFileName, fileName, StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsScriptFile(FileInfo file)
    {
        return IsScriptFile(file.Name);
    }
        
    private static bool IsGeneratedFile(string fileContent)
    {
        if (string.IsNullOrEmpty(fileContent))
        {
            return false;
        }

        return 
            fileContent.Contains("<auto-generated", StringComparison.OrdinalIgnoreCase) ||
            fileContent.Contains("<autogenerated", StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsGeneratedFile(OSPath filePath)
    {
        if (filePath.IsGeneratedFile())
        {
            return true;
        }

        if (string.Equals(Path.GetFileName(Path.GetDirectoryName(filePath.FullName)), GeneratedFolderName, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        
        return false;
    }
        
    private static bool IsGeneratedFile(FileInfo file)
    {
        return IsGeneratedFile(new OSPath(file.FullName));
    }
}
