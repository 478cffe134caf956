/*
 * Read-only access to an object's context, excluded from data binding.
 */
using System.ComponentModel;
using LorraLia.Shared.Model;

namespace LorraLia.Shared;

public interface IHasContext
{
    [Bindable(false)]
    IEyeContext Context { get; }
}
