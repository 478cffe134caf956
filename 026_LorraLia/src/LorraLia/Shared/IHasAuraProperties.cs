/*
 * Lets an object save its state into, and load it from, a properties record.
 */
using LorraLia.Shared.Model;

namespace LorraLia.Shared;

public interface IHasAuraProperties<T> where T : class, IAuraProperties, new()
{
    T Properties { get; set; }

    void VisitSave(T target);
    
    void VisitLoad(T source);
}
