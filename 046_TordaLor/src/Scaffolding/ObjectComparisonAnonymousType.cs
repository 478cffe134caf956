/*
 * Packs six values into one immutable record with value-based equality: a sender, a current
 * object, an original object, a path, a member and a handled value. The constructor stores all six
 * once, and the six properties only read them. Equals, GetHashCode and ToString each visit the
 * fields in the same declaration order. This keeps equal instances hashing alike and the printed
 * text in a stable order.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace TordaLor.Scaffolding
{
    internal sealed class ObjectComparisonAnonymousType<TSender, TCurrentObject, TOriginalObject, TPath, TMember, THandled>
    {
        /// <summary>
        /// All six backing fields are hidden from debugger views, leaving only their properties
        /// visible.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TSender _sender;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TCurrentObject _currentObject;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TOriginalObject _originalObject;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TPath _path;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TMember _member;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly THandled _handled;

        public TSender sender
        {
            [DebuggerHidden]
            get { return _sender; }
        }

        public TCurrentObject CurrentObject
        {
            [DebuggerHidden]
            get { return _currentObject; }
        }

        public TOriginalObject OriginalObject
        {
            [DebuggerHidden]
            get { return _originalObject; }
        }

        public TPath Path
        {
            [DebuggerHidden]
            get { return _path; }
        }

        public TMember Member
        {
            [DebuggerHidden]
            get { return _member; }
        }

        public THandled Handled
        {
            [DebuggerHidden]
            get { return _handled; }
        }

        [DebuggerHidden]
        public ObjectComparisonAnonymousType(TSender sender, TCurrentObject currentObject, TOriginalObject originalObject, TPath path, TMember member, THandled handled)
        {
            _sender = sender;
            _currentObject = currentObject;
            _originalObject = originalObject;
            _path = path;
            _member = member;
            _handled = handled;
        }

        [DebuggerHidden]
        public override bool Equals([CanBeNull] object obj)
        {
            var x = obj as ObjectComparisonAnonymousType<TSender, TCurrentObject, TOriginalObject, TPath, TMember, THandled>;
            if (this == x)
            {
                return true;
            }
            // Six comparisons are chained with && and evaluated left to right, and the first
            // unequal field ends the check. sender is always compared first, so the cost depends
            // on how early two instances differ.
            return (x != null) && EqualityComparer<TSender>.Default.Equals(_sender, x._sender) && EqualityComparer<TCurrentObject>.Default.Equals(_currentObject, x._currentObject) && EqualityComparer<TOriginalObject>.Default.Equals(_originalObject, x._originalObject) && EqualityComparer<TPath>.Default.Equals(_path, x._path) && EqualityComparer<TMember>.Default.Equals(_member, x._member) && EqualityComparer<THandled>.Default.Equals(_handled, x._handled);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Folds the six field hashes into one value. After the unchecked seed product, each
            // step multiplies the running result by -1521134295 and adds the next field's hash.
            // sender's hash is multiplied five more times than handled's, so reordering the fields
            // changes the result.
            return (((((unchecked(-606238482 * -1521134295) + EqualityComparer<TSender>.Default.GetHashCode(_sender))*-1521134295 + EqualityComparer<TCurrentObject>.Default.GetHashCode(_currentObject))*-1521134295 + EqualityComparer<TOriginalObject>.Default.GetHashCode(_originalObject))*-1521134295 + EqualityComparer<TPath>.Default.GetHashCode(_path))*-1521134295 + EqualityComparer<TMember>.Default.GetHashCode(_member))*-1521134295 + EqualityComparer<THandled>.Default.GetHashCode(_handled);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // A null field prints as an empty slot, and no quotes are put around values. A string
            // path therefore cannot be told apart from a value of another type with the same text.
            return $"{{ sender = {(_sender == null ? null : _sender.ToString())}, CurrentObject = {(_currentObject == null ? null : _currentObject.ToString())}, OriginalObject = {(_originalObject == null ? null : _originalObject.ToString())}, Path = {(_path == null ? null : _path.ToString())}, Member = {(_member == null ? null : _member.ToString())}, Handled = {(_handled == null ? null : _handled.ToString())} }}";
        }
    }
}
