/*
 * Bit flags that can be combined with OR; None is zero, and the other values start at 2 (1 << 1).
 */
using System;

namespace LorraLia.Web.Marketplace;

[Flags]
public enum SharePreviewEditModeType
{
    None = 0,
    Name = 1 << 1,
    Description = 1 << 2,
    GameTags = 1 << 3,
    UserTags = 1 << 4,
    PackConfig = 1 << 5,
    Summary = 1 << 6,
}
