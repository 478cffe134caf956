using StronglyTypedIds;

namespace LorraLia.BehaviorTree.Editor.Rete;

[StronglyTypedId(Template.String)]
public partial struct ReteConnectionId;
