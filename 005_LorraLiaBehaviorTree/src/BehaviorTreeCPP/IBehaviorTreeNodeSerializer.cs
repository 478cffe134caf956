/*
 * Contract for turning node XML into objects and back. Input can be raw text or an XElement, and
 * the target can be generic, an explicit Type or an untyped node. Every member is marked as
 * possibly returning null, so callers must check each result.
 */
using System;
using System.Xml.Linq;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes;
using JetBrains.Annotations;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP
{
    public interface IBehaviorTreeNodeSerializer
    {
        [CanBeNull]
        T Deserialize<T>(string nodeXml);
        
        [CanBeNull]
        object Deserialize(XElement nodeXml, Type nodeType);
                
        [CanBeNull]
        T Deserialize<T>(XElement nodeXml);
        
        [CanBeNull]
        NodeBase Deserialize(XElement nodeXml);
        
        [CanBeNull]
        string Serialize<T>(T node);
    }
}
