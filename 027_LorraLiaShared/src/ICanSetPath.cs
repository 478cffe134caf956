/*
 * Makes FullPath settable, while Path and Name stay read-only here.
 */
namespace LorraLia.Shared;

public interface ICanSetPath : IHasPath, IHasName
{
    new string FullPath { get; set; }
}
