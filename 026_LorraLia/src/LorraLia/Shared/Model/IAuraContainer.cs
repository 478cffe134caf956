namespace LorraLia.Shared.Model;

/// <summary>
/// Something auras live in (an item of the aura tree or a context); named and placed by path.
/// </summary>
public interface IAuraContainer : IHasPath
{
}
