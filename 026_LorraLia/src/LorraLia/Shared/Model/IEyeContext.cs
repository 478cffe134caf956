/*
 * An aura container that also exposes the shared eye services.
 */
using LorraLia.Shared.Scripting;

namespace LorraLia.Shared.Model;

public interface IEyeContext : IAuraContainer
{
    IEyeSharedServices EyeSharedServices { get; }
}
