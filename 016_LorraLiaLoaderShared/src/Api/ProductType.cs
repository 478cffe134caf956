/*
 * Byte-backed product kinds where Undefined is 0, the named products follow as 1 and 2, and Custom
 * is 255.
 */
namespace LorraLia.Loader.Shared.Api;

public enum ProductType : byte
{
    Undefined,
    LorraLia,
    PoeBane,
    Custom = byte.MaxValue
}
