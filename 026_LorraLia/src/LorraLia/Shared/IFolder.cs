/*
 * Folder item that keeps a timestamp and an expanded state.
 */
using System.ComponentModel.DataAnnotations;
using LorraLia.Shared.Model;
using TordaLor.Common;
using TordaLor.Scaffolding;

namespace LorraLia.Shared;

public interface IFolder : ICanSetTimestamp, IEyeItem, IEyeContext, IAuraContainer, ICanBeSelected
{
    bool IsExpanded { get; set; }
}
