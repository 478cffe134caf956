using TordaLor.Blazor.Controls.Services;

namespace LorraLia.BehaviorTree.Editor.Rete;

public partial class BehaviorTreeReteNodeHost
{
    /// <summary>
    /// The component registered under RegistrationId, as last resolved.
    /// </summary>
    private DynamicComponentDescriptor Descriptor { get; set; }

    private void Rebind()
    {
        Descriptor = ParameterStorage.Resolve(RegistrationId);
    }
}
