/*
 * Contract for showing a dialog over a read-only list of items; the returned task lets callers
 * await it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LorraLia.Shared.Services;

public interface IPackWindowDisplayer
{
    Task ShowDialog(IReadOnlyList<IEyeItem> items);
}
