using System;
using System.Reactive.Disposables;
using System.Reactive.Threading.Tasks;
using DynamicData;
using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using TordaLor;
using TordaLor.Blazor.Controls.Services;
using TordaLor.Scaffolding;
using StronglyTypedIds;

namespace LorraLia.BehaviorTree.Editor.Rete;

[StronglyTypedId(Template.String)]
public readonly partial struct ReteNodeId;
