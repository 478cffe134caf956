/*
 * Concrete complex action with no settings of its own, so saving and loading copy nothing.
 */
namespace LorraLia.Shared
{
    public sealed class ComplexAuraAction : ComplexAuraAction<EmptyAuraProperties>
    {
        protected override void VisitSave(EmptyAuraProperties target)
        {
        }

        protected override void VisitLoad(EmptyAuraProperties source)
        {
        }
    }
}
