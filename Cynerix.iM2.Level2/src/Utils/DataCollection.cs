/*
 * Keeps child data objects at byte offsets inside one block so the block can be written to or read
 * from a byte buffer as a unit. Every child is stored twice, by offset and by name, and Add,
 * Remove and the indexers keep both maps in step. After an add or remove the collection can
 * validate that no child ranges overlap (guarding) and then repack the children back to back
 * (collating). Value changes of child items, including items in nested collections, are re-raised
 * with offsets relative to this collection. Apply writes the children into a buffer and Accept
 * reads them from one, each with optional pair or quad byte swapping over the whole block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.CustomCollections;

namespace Cynerix.iM2.Level2.Utils
{
    /// <summary>
    /// Children are packed by offset; only the two child maps and inherited state are serialized,
    /// because the flags, the pending offset and the event fields are marked NonSerialized.
    /// </summary>
    [Serializable]
    public class DataCollection : DataObjectBase, ICollection<DataObjectBase>
    {
        /// <summary>
        /// When true, each Add and Remove calls Collate, so later children are shifted to close
        /// gaps.
        /// </summary>
        [NonSerialized]
        private bool _isCollating = true;
        /// <summary>
        /// One-shot override of where the next parameterless Add places its child; -1 means unset
        /// and the offset is computed.
        /// </summary>
        public int NextOffset
        {
            get
            {
                return _nextOffset;
            }
            set
            {
                if (_nextOffset != value)
                {
                    _nextOffset = value;
                    OnPropertyChanged("NextOffset");
                }
            }
        }
        /// <summary>
        /// -1 is the "not set" marker checked by GetNextOffset and GetAndUpdateNextOffset.
        /// </summary>
        [NonSerialized]
        private int _nextOffset = -1;

        /// <summary>
        /// Selects whether Apply and Accept swap bytes across the whole Capacity-sized block, in
        /// 2-byte or 4-byte units.
        /// </summary>
        public ByteSwappingMode ByteSwappingMode
        {
            get
            {
                return _byteSwappingMode;
            }
            set
            {
                if (_byteSwappingMode != value)
                {
                    _byteSwappingMode = value;
                    OnPropertyChanged("ByteSwappingMode");
                }
            }
        }
        [NonSerialized]
        private ByteSwappingMode _byteSwappingMode;

        /// <summary>
        /// Setting this to false leaves gaps in place after a removal and keeps added children at
        /// their given offsets.
        /// </summary>
        public bool IsCollating
        {
            get
            {
                return _isCollating;
            }
            set
            {
                if (_isCollating != value)
                {
                    _isCollating = value;
                    OnPropertyChanged("IsCollating");
                }
            }
        }
        
        /// <summary>
        /// When true, Add runs ValidateInvariant and rolls the add back if it throws.
        /// </summary>
        public bool IsGuarding
        {
            get
            {
                return _isGuarding;
            }
            set
            {
                if (_isGuarding != value)
                {
                    _isGuarding = value;
                    OnPropertyChanged("IsGuarding");
                }
            }
        }
        [NonSerialized]
        private bool _isGuarding;

        /// <summary>
        /// Both maps always hold the same children; a child's Name must be unique because it is a
        /// dictionary key.
        /// </summary>
        protected SerializableDictionary<string, DataObjectBase> _childsByName;
        protected SerializableDictionary<int, DataObjectBase> _childsByOffset;

        /// <summary>
        /// Collating is on and guarding is off by default.
        /// </summary>
        public DataCollection()
        {
            _childsByName = new SerializableDictionary<string, DataObjectBase>();
            _childsByOffset = new SerializableDictionary<int, DataObjectBase>();
            IsCollating = true;
            IsGuarding = false;
        }

        /// <summary>
        /// Returns the value of the next offset variable. If it has not been set,
        /// the next offset is calculated by using the offset and the capacity of
        /// the highest value.
        /// </summary>
        /// <returns>The next offset.</returns>
        protected int GetAndUpdateNextOffset()
        {
            // A pending NextOffset is used once and then cleared, so only the next Add sees it.
            if (NextOffset != -1)
            {
                var retValue = NextOffset;
                // setting a calculated value to -1 because of
                // "calculated" behaviour. The value only lives
                // one "get".
                NextOffset = -1;
                return retValue;
            }
            // Without a pending value, the next free offset follows the child with the highest
            // offset, e.g. children at 0 (capacity 4) and 4 (capacity 2) give 6.
            if (Count > 0)
            {
                int maxOffset = _childsByOffset.Keys.Max();
                maxOffset += _childsByOffset[maxOffset].Capacity;

                return maxOffset;
            }
            return 0;
        }

        /// <summary>
        /// Gets the next offset. If it has not been set an will be calculated when Add is called.
        /// </summary>
        /// <returns></returns>
        public int GetNextOffset()
        {
            // Same calculation as GetAndUpdateNextOffset, but a pending NextOffset is left in
            // place for the next Add.
            if (this.NextOffset != -1)
            {
                return NextOffset;
            }
            if (Count > 0)
            {
                int maxOffset = this._childsByOffset.Keys.Max();
                maxOffset += this._childsByOffset[maxOffset].Capacity;

                return maxOffset;
            }
            return 0;
        }

        /// <summary>
        /// A nested collection reports an item offset relative to itself, so the offset of that
        /// collection here is added, e.g. a collection at 8 reporting offset 2 becomes 10.
        /// </summary>
        private void DataCollection_DataItemValueChanged(object sender, DataItem item, int offset)
        {
            _childsByOffset.Where(entry => entry.Value == sender).ToList().ForEach(entry =>
            {
                OnDataItemValueChanged(item, entry.Key + offset);
            });
            OnDataItemsValueChanged(new DataItem[] {item});
        }

        private void DataCollection_ValueChanged(object sender, EventArgs e)
        {
            // The sender is found by reference among the children and reported at its own offset
            // here.
            List<KeyValuePair<int, DataItem>> childs = _childsByOffset.Where(entry => entry.Value == sender).Select(entry => new KeyValuePair<int, DataItem>(entry.Key, (DataItem)entry.Value)).ToList();
            foreach (var child in childs)
            {
                OnDataItemValueChanged(child.Value, child.Key);
            }
            OnDataItemsValueChanged(childs.Select(k => k.Value).ToArray());

        }

        /// <summary>
        /// Subscribes to the child's change event so the collection can re-raise it; children of
        /// other types get no subscription.
        /// </summary>
        protected virtual void Attach(DataObjectBase item)
        {
            if (item is DataItem)
            {
                (item as DataItem).ValueChanged += DataCollection_ValueChanged;
            }
            else if (item is DataCollection)
            {
                (item as DataCollection).DataItemValueChanged += DataCollection_DataItemValueChanged;
            }
            OnPropertyChanged("ItemAdded");
        }

        /// <summary>
        /// Undoes the subscription made by Attach, so a removed child no longer raises events
        /// through this collection.
        /// </summary>
        protected virtual void Detach(DataObjectBase item)
        {
            if (item is DataItem)
            {
                (item as DataItem).ValueChanged -= DataCollection_ValueChanged;
            }
            else if (item is DataCollection)
            {
                (item as DataCollection).DataItemValueChanged -= DataCollection_DataItemValueChanged;
            }
            OnPropertyChanged("ItemRemoved");
        }

        /// <summary>
        /// Removes a child that is about to be replaced. Collation is off meanwhile, so no later
        /// child moves into the freed offset before the replacement is added there.
        /// </summary>
        private void RemoveWithoutCollating(DataObjectBase item)
        {
            bool isCollating = _isCollating;
            _isCollating = false;
            try
            {
                Remove(item);
            }
            finally
            {
                // The previous collating flag is restored even if Remove throws.
                _isCollating = isCollating;
            }
        }

        public DataObjectBase this[int offset]
        {
            get
            {
                // An unknown offset returns null rather than throwing.
                if (!_childsByOffset.ContainsKey(offset))
                {
                    return null;
                }
                return _childsByOffset[offset];
            }
            set
            {
                // The old child at that offset is removed without collating, so the new child is
                // added at exactly the same offset.
                if (_childsByOffset.ContainsKey(offset))
                {
                    RemoveWithoutCollating(_childsByOffset[offset]);
                }
                Add(value, offset);
            }
        }

        public DataObjectBase this[string name]
        {
            get
            {
                if (!_childsByName.ContainsKey(name))
                {
                    return null;
                }
                return _childsByName[name];
            }
            set
            {
                int offset = -1;
                if (_childsByName.ContainsKey(name))
                {
                    // The existing child's offset is looked up so the replacement takes its place;
                    // the value is then stored under its own Name, not under the indexer key.
                    offset = _childsByOffset.First(entry => entry.Value.Name.Equals(name)).Key;
                    RemoveWithoutCollating(_childsByName[name]);
                }
                else
                {
                    // For a new name the child goes to the next offset, consuming any pending
                    // NextOffset.
                    offset = GetAndUpdateNextOffset();
                }
                Add(value, offset);
            }
        }

        #region Helper methodes

        /// <summary>
        /// Called after each add and remove so that the offsets stay contiguous when collating is
        /// on.
        /// </summary>
        protected void CollateIfRequired()
        {
            if (IsCollating)
            {
                Collate();
            }
        }

        /// <summary>
        /// Called by Add before collating, so a conflicting child is rejected at the offset it was
        /// given.
        /// </summary>
        protected void GuardIfRequired()
        {
            if (IsGuarding)
            {
                ValidateInvariant();
            }
        }

        /// <summary>
        /// Gets the offset of a child. If the child ist contained in the collection.
        /// </summary>
        /// <param name="item">The child.</param>
        /// <returns>The offset or -1 when the child is not a member.</returns>
        public int GetOffset(DataObjectBase item)
        {
            // Matching is by reference, not by name.
            if (Contains(item))
            {
                return _childsByOffset.First(entry => entry.Value == item).Key;
            }
            return -1;
        }

        /// <summary>
        /// Gets the offset of a child by its name.
        /// </summary>
        /// <param name="itemName">the name of a child.</param>
        /// <returns>The offset of the child with this name.</returns>
        public int GetOffset(string itemName)
        {
            // Matches the first child whose Name equals itemName and returns -1 if none does.
            if (_childsByOffset.Any(entry => entry.Value.Name.Equals(itemName)))
            {
                return _childsByOffset.First(entry => entry.Value.Name.Equals(itemName)).Key;
            }
            return -1;
        }

        /// <summary>
        /// Moves an item from the current offset to a new offset.
        /// </summary>
        /// <param name="item">The child which has to be moved.</param>
        /// <param name="offset">The new offset.</param>
        public void MoveTo(DataObjectBase item, int offset)
        {
            // Both the item and the target offset must already be in use; otherwise an
            // ArgumentException is thrown.
            if (!Contains(item))
            {
                throw new ArgumentException("item");
            }
            if (!_childsByOffset.ContainsKey(offset))
            {
                throw new ArgumentException("offset");
            }
            // The item is removed first, which collates if enabled, and then inserted at the
            // target, shifting the children from there upward.
            Remove(item);
            InsertAt(item, offset);
        }
        
        /// <summary>
        /// Insert an item at a certain offset.
        /// </summary>
        /// <param name="item">The item which has to be inserted.</param>
        /// <param name="offset">The offset.</param>
        public void InsertAt(DataObjectBase item, int offset)
        {
            // An empty collection accepts offset 0 directly.
            if (Count == 0 && offset == 0)
            {
                Add(item);
                return;
            }
            // Only an occupied offset or the offset right after the last child is accepted.
            if (!_childsByOffset.ContainsKey(offset) && this.GetNextOffset() != offset)
            {
                throw new ArgumentException("offset");
            }
            // Every child at or after the insert offset moves up by the new item's capacity, e.g.
            // inserting capacity 3 at 4 moves a child at 4 to 7.
            List<KeyValuePair<int, DataObjectBase>> childsAffected = _childsByOffset.Where(entry => entry.Key >= offset).ToList();
            // Reorder childs after the new item starting with the last item
            // to prevent the soon to be overwritten offset
            childsAffected.Sort((a, b) => b.Key.CompareTo(a.Key));
            // Because the highest offsets are moved first, a shifted key never lands on a key that
            // has not yet moved.
            childsAffected.ForEach(entry =>
            {
                _childsByOffset.Remove(entry.Key);
                _childsByOffset.Add(entry.Key + item.Capacity, entry.Value);
            });

            Add(item, offset);
        }
        #endregion

        #region Interface methodes

        /// <summary>
        /// Each item goes through Add, so each one gets the next offset in turn, with guarding and
        /// collating applied per item.
        /// </summary>
        public void AddRange(params DataObjectBase[] items)
        {
            AddRange((IEnumerable<DataObjectBase>)items);
        }

        public void AddRange(IEnumerable<DataObjectBase> items)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    Add(item);
                }
            }
            
        }
        
        /// <summary>
        /// Placement uses and clears any pending NextOffset.
        /// </summary>
        public void Add(DataObjectBase item)
        {
            Add(item, GetAndUpdateNextOffset());
        }

        public void Add(DataObjectBase item, int offset)
        {
            // The offset map is written first; if the name cannot be added, the offset entry is
            // taken out again so the two maps stay in step.
            _childsByOffset.Add(offset, item);
            try
            {
                _childsByName.Add(item.Name, item);
            }
            catch
            {
                _childsByOffset.Remove(offset);
                throw;
            }

            // Events are attached before validation, so the rollback through Remove detaches them
            // again.
            this.Attach(item);
            try
            {
                // If guarding finds a conflict, Remove undoes the add, collating if enabled, and
                // the exception is rethrown to the caller.
                this.GuardIfRequired();
            }
            catch
            {
                this.Remove(item);
                throw;
            }
            // Collation runs after validation, so a new child at a gap may be moved down to close
            // it.
            this.CollateIfRequired();
        }

        public bool Remove(DataObjectBase item)
        {
            // Removal is by reference; an item that is not a child returns false and changes
            // nothing.
            if (Contains(item))
            {
                this.Detach(item);
                // Every offset and name entry that points to the item is removed, not just the
                // first.
                _childsByOffset.Where(entry => entry.Value == item).ToList().ForEach(entry =>
                {
                    _childsByOffset.Remove(entry.Key);
                });
                _childsByName.Where(entry => entry.Value == item).ToList().ForEach(entry =>
                {
                    _childsByName.Remove(entry.Key);
                });
                this.CollateIfRequired();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as Remove, except the child is looked up by its name.
        /// </summary>
        public bool RemoveByName(string name)
        {
            if (_childsByName.ContainsKey(name))
            {
                DataObjectBase item = _childsByName[name];
                this.Detach(item);
                _childsByName.Remove(name);
                _childsByOffset.Where(entry => entry.Value == item).ToList().ForEach(entry =>
                {
                    _childsByOffset.Remove(entry.Key);
                });
                this.CollateIfRequired();
                return true;
            }
            return false;
        }

        public T Get<T>(string name) where T : DataObjectBase
        {
            DataObjectBase item = this[name];
            if (item != null)
            {
                // A child of a different type yields null instead of throwing, so null can mean
                // absent or wrong type.
                return item as T;
            }
            return null;
        }

        public T Get<T>(int offset) where T : DataObjectBase
        {
            DataObjectBase item = this[offset];
            if (item != null)
            {
                return item as T;
            }
            return null;
        }

        /// <summary>
        /// Repacks the children so each one starts where the previous one ends; the lowest child
        /// keeps its offset when there are two or more.
        /// </summary>
        public void Collate()
        {
            if (this.Count > 1)
            {
                bool collateNeccessary = false;
                do
                {
                    // The loop works on a sorted snapshot and starts again after each move, so the
                    // dictionary is never changed while it is being iterated.
                    List<KeyValuePair<int, DataObjectBase>> childsByOffsetList = this._childsByOffset.ToList();
                    childsByOffsetList.Sort((a, b) => a.Key.CompareTo(b.Key));
                    for (int i = 1; i < childsByOffsetList.Count; i++)
                    {
                        // For example, with children at 0 (capacity 4), 10 and 12 (capacity 2
                        // each), the first pass moves 10 to 4, the second moves 12 to 6, and the
                        // third finds no gap.
                        int calculatedOffset = childsByOffsetList[i - 1].Key + childsByOffsetList[i - 1].Value.Capacity;
                        if (calculatedOffset != childsByOffsetList[i].Key)
                        {
                            // Change order of current element
                            this._childsByOffset.Remove(childsByOffsetList[i].Key);
                            this._childsByOffset.Add(calculatedOffset, childsByOffsetList[i].Value);
                            // Restart collation
                            collateNeccessary = false;
                            break;
                        }
                        // The flag ends up true only when a full pass finds every child
                        // contiguous, which ends the do-while.
                        collateNeccessary = true;
                    }
                } while (!collateNeccessary);
            }
            else if (this.Count == 1)
            {
                // A single child is always moved to offset 0.
                var entry = _childsByOffset.First();
                this._childsByOffset.Remove(entry.Key);
                this._childsByOffset.Add(0, entry.Value);
            }
        }

        /// <summary>
        /// Marks all childs according to their parents state. Besides it can be used
        /// to generate an error state for failing collections. Providing more inforation
        /// about the error state, it can be useful to over-ride this to mark missing
        /// sub summary dataobjects in derived classes.
        /// </summary>
        /// <param name="state">state of a collection or child if there is an error.</param>
        public override void MarkAs(DataState state)
        {
            // Valid is rejected; this method only pushes non-valid states down to the children.
            if (state == DataState.Valid)
            {
                throw new ArgumentException("state");
            }
            // Each direct child gets the state, and child collections pass it on to their own
            // children.
            _childsByOffset.Values.ToList().ForEach(child => { child.MarkAs(state); });
            OnPropertyChanged("CascadedStateChanged");
        }

        public override void Apply(byte[] buffer, int offset)
        {
            // Children write first, then the whole block is byte-swapped in the caller's buffer.
            _childsByOffset.ToList().ForEach(entry => entry.Value.Apply(buffer, offset + entry.Key));
            if (ByteSwappingMode != ByteSwappingMode.None)
            {
                // Exactly Capacity bytes from offset are swapped, so the buffer must hold offset
                // plus Capacity bytes.
                byte[] data = new byte[Capacity];
                Array.Copy(buffer, offset, data, 0, data.Length);
                switch (ByteSwappingMode)
                {

                    case ByteSwappingMode.Pair:
                        data = ByteConverter.Swap(data, TypeCode.Byte, TypeCode.UInt16);
                        break;
                    case ByteSwappingMode.Quad:
                        data = ByteConverter.Swap(data, TypeCode.Byte, TypeCode.UInt32);
                        break;
                }
                Array.Copy(data, 0, buffer, offset, data.Length);
            }
        }

        public override void Accept(byte[] buffer, int offset)
        {
            if (ByteSwappingMode != ByteSwappingMode.None)
            {
                byte[] data = new byte[Capacity];
                Array.Copy(buffer, offset, data, 0, data.Length);

                // With swapping, children read from a swapped copy at offset 0, so the caller's
                // buffer is not changed.
                buffer = data;
                offset = 0;

                switch (ByteSwappingMode)
                {
                    case ByteSwappingMode.Pair:
                        buffer = ByteConverter.Swap(buffer, TypeCode.Byte, TypeCode.Int16);
                        break;
                    case ByteSwappingMode.Quad:
                        buffer = ByteConverter.Swap(buffer, TypeCode.Byte, TypeCode.Int32);
                        break;
                }
            }

            // Each child reads at its own offset relative to the block start.
            _childsByOffset.ToList().ForEach(entry => entry.Value.Accept(buffer, offset + entry.Key));
            OnPropertyChanged("BufferAccepted");
        }

        /// <summary>
        /// The base class and each child are checked first, then the offset ranges of the children.
        /// </summary>
        public override void ValidateInvariant()
        {
            base.ValidateInvariant();
            _childsByOffset.Values.ToList().ForEach(child => { child.ValidateInvariant(); });

            Dictionary<Tuple<int, int>, DataObjectBase> offsetMap = new Dictionary<Tuple<int, int>, DataObjectBase>();
            // Each child covers the inclusive range from its offset to offset plus capacity minus
            // 1, e.g. offset 4 with capacity 2 covers 4 to 5.
            _childsByOffset.ToList().ForEach(entry => { offsetMap.Add(new Tuple<int, int>(entry.Key, entry.Key + entry.Value.Capacity - 1), entry.Value); });
            // It is a conflict when a child starts inside another child's range (e.g. 0 to 3 and 2
            // to 3) or ends at or past the collection's Capacity.
            if (offsetMap.Any(entry => offsetMap.Any(otherEntry => otherEntry.Key != entry.Key && entry.Key.Item1 >= otherEntry.Key.Item1 && entry.Key.Item1 <= otherEntry.Key.Item2)) ||
                offsetMap.Any(entry => entry.Key.Item2 >= Capacity))
            {
                throw new InvalidOperationException("offset conflict");
            }
        }

        public void Clear()
        {
            // The values are copied to a list first because Remove changes the maps; each removal
            // also detaches that child.
            _childsByOffset.Values.ToList().ForEach(child => { Remove(child); });
            OnPropertyChanged("Cleared");
        }

        public bool Contains(DataObjectBase item)
        {
            // Reference comparison over the offset map.
            return _childsByOffset.Any(entry => entry.Value == item);
        }

        public void CopyTo(DataObjectBase[] array, int arrayIndex)
        {
            // Children are copied in the map's enumeration order, with no sorting by offset.
            _childsByOffset.Values.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return _childsByOffset.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Iterates in the offset map's own order; no sorting by offset is applied.
        /// </summary>
        public IEnumerator<DataObjectBase> GetEnumerator()
        {
            foreach (KeyValuePair<int, DataObjectBase> child in _childsByOffset)
            {
                yield return child.Value;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region Events

        /// <summary>
        /// Carries the changed item with its offset relative to this collection.
        /// </summary>
        [field: NonSerialized]
        public event DataItemValueChangedHandler DataItemValueChanged;

        [field: NonSerialized]
        public event DataItemsValueChangedHandler DataItemsValueChanged;

        /// <summary>
        /// Subscribers are notified first, then a property change of the same name is raised.
        /// </summary>
        protected virtual void OnDataItemValueChanged(DataItem item, int offset)
        {
            DataItemValueChanged?.Invoke(this, item, offset);
            OnPropertyChanged("DataItemValueChanged");
        }

        protected virtual void OnDataItemsValueChanged(DataItem[] items)
        {
            DataItemsValueChanged?.Invoke(this, items);
            OnPropertyChanged("DataItemsValueChanged");
        }

        #endregion

        public override void Dispose()
        {
            // Subscribers of DataItemValueChanged are dropped first, then Clear detaches and
            // removes every child before the base class is disposed.
            this.DataItemValueChanged = null;
            Clear();
            base.Dispose();
        }
    }
}
