/*
 * View-model contract for an import dialog that takes shared content as text, by download or from
 * a file path. It exposes the resulting aura tree, its share metadata, size, conflict count and
 * private-aura flag, together with synchronization options, busy and error state, a page index and
 * commands for import, close and problem reports.
 */
using System;
using ByteSizeLib;
using LorraLia.Shared.Sharing;
using LorraLia.UI.Prism.Modularity;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.UI.Sharing.ViewModels;

public interface IImportMessageBoxViewModel : IWindowViewModel, IHasError
{
    /// <summary>
    /// What went wrong in the last command, null when it succeeded.
    /// </summary>
    string Error { get; }

    ICommandWrapper ImportCommand { get; }

    ICommandWrapper DownloadCommand { get; }

    ICommandWrapper CloseCommand { get; }

    ICommandWrapper ImportFromFileCommand { get; }
    
    ICommandWrapper ReportProblemCommand { get; }

    string Content { get; set; }
    
    string Name { get; set; }
    
    bool IsBusy { get; }
    
    bool Synchronize { get; set; }

    bool HasPrivateAuras { get; }

    bool SynchronizeAsLocalClone { get; set; }

    AuraTreeConfig AuraTree { get; }
    
    int ConflictsCount { get; }
    
    ShareInfoMetadata ShareInfo { get; }

    string ImportPath { get; set; }
    
    ByteSize ContentSize { get; }
    
    int CurrentPage { get; set; }
    
    Version AppVersion { get; }
}
