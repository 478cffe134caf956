/*
 * Helpers on an aura: a clone check that compares ids, and blocking waits on its IsActive value.
 * The Wait variants delegate to IsActive.WaitForValue and the TryWait variants to TryWaitForValue,
 * which reports the outcome as a bool. The activation and deactivation forms fix the expected
 * value to true or false.
 */
namespace LorraLia.Shared.Scaffolding;

public static class AuraExtensions
{
    public static bool IsLocalClone(this IAura aura)
    {
        // An aura counts as a local clone whenever its own id differs from its model's id.
        return aura.Model.Id != aura.Id;
    }

    public static void WaitForIsActive(this IAura aura, bool expectedIsActive, TimeSpan timeout)
    {
        aura.IsActive.WaitForValue(expectedIsActive, timeout);
    }

    public static void WaitForActivation(this IAura aura, TimeSpan timeout)
    {
        aura.WaitForIsActive(true, timeout);
    }

    public static void WaitForDeactivation(this IAura aura, TimeSpan timeout)
    {
        aura.WaitForIsActive(false, timeout);
    }

    public static bool TryWaitForIsActive(this IAura aura, bool expectedIsActive, TimeSpan timeout)
    {
        return aura.IsActive.TryWaitForValue(expectedIsActive, timeout);
    }

    public static bool TryWaitForActivation(this IAura aura, TimeSpan timeout)
    {
        return aura.TryWaitForIsActive(true, timeout);
    }

    public static bool TryWaitForDeactivation(this IAura aura, TimeSpan timeout)
    {
        return aura.TryWaitForIsActive(false, timeout);
    }
}
