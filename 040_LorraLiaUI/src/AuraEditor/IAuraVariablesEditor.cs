using LorraLia.Shared;
using LorraLia.Shared.Model;

namespace LorraLia.UI.AuraEditor;

/// <summary>
/// Editor of the variables of an aura (the "Variables" tab of the secondary panel).
/// </summary>
public interface IAuraVariablesEditor : IAuraPropertiesEditor<IHasVariables>
{
}
