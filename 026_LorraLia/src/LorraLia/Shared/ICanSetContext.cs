/*
 * Context holder whose context can also be set, hidden from data binding.
 */
using System.ComponentModel;
using LorraLia.Shared.Model;

namespace LorraLia.Shared;

public interface ICanSetContext : IHasContext
{
    [Bindable(false)]
    new IEyeContext Context { get; set; }
}
