using System;
using System.Diagnostics.CodeAnalysis;
using StronglyTypedIds;

namespace LorraLia.Shared.Sharing;

[StronglyTypedId(Template.String)]
public partial struct AuraShareId 
{
}
