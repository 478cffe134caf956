/*
 * Groups a metadata version with an items value into an immutable record. Its equality, hash code
 * and printed form are all built from those two fields.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace TordaLor.Scaffolding
{
    internal sealed class MetadataItemsAnonymousType<TMetadataVersion, TItems>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TMetadataVersion _metadataVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TItems _items;

        public TMetadataVersion MetadataVersion
        {
            [DebuggerHidden]
            get { return _metadataVersion; }
        }

        public TItems Items
        {
            [DebuggerHidden]
            get { return _items; }
        }

        [DebuggerHidden]
        public MetadataItemsAnonymousType(TMetadataVersion metadataVersion, TItems items)
        {
            _metadataVersion = metadataVersion;
            _items = items;
        }

        [DebuggerHidden]
        public override bool Equals([CanBeNull] object obj)
        {
            var x = obj as MetadataItemsAnonymousType<TMetadataVersion, TItems>;
            if (this == x)
            {
                return true;
            }
            // Items are compared with the default comparer of TItems. For a collection type that
            // does not override Equals, two instances match only when they hold the same
            // collection object, not merely equal contents.
            return (x != null) && EqualityComparer<TMetadataVersion>.Default.Equals(_metadataVersion, x._metadataVersion) && EqualityComparer<TItems>.Default.Equals(_items, x._items);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            return (unchecked(1259154473 * -1521134295) + EqualityComparer<TMetadataVersion>.Default.GetHashCode(_metadataVersion))*-1521134295 + EqualityComparer<TItems>.Default.GetHashCode(_items);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Each non-null field prints through its own ToString, and a null field prints as
            // nothing. A version of 2 with null items prints "{ MetadataVersion = 2, Items =  }".
            return $"{{ MetadataVersion = {(_metadataVersion == null ? null : _metadataVersion.ToString())}, Items = {(_items == null ? null : _items.ToString())} }}";
        }
    }
}
