/*
 * Asynchronously shows an export dialog for an untyped argument.
 */
using System.Threading.Tasks;

namespace LorraLia.Shared.Services;

public interface IExportWindowDisplayer
{
    Task ShowDialog(object arg);
}
