using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using StronglyTypedIds;

namespace LorraLia.BehaviorTree.Nodes;

[StronglyTypedId(Template.String)]
public readonly partial struct BTNodeId
{
}
