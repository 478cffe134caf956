/*
 * Aura contract: an item with attached-window bounds, a nullable active state, a settable loaded
 * flag and its model.
 */
using System.ComponentModel.DataAnnotations;
using LorraLia.Shared.Model;
using TordaLor.Common;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Shared;

public interface IAura : IEyeItem,
    IEyeContext, IAuraContainer, ICanBeSelected, IHasBoundsWindow, IAuraModelController, ICanBeArchived, ICloseable
{
    bool? IsActive { get; }
    bool IsLoaded { get; set; }
    IEyeAuraModel Model { get; }
}
