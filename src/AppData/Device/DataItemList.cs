/*
 * Keeps a List of tracked items of type T, exposes them as IList<TI>, and acts as the owner that
 * each item reports its changes to. Add and Insert attach the item and raise ItemChanging and
 * ItemChanged around the insertion. Removing an item added since the last commit drops it
 * outright. Any other item is only marked deleted and stays listed until AcceptChanges removes it
 * or RejectChanges restores it. Items call back through the IDataItemList members to raise events
 * and to remove themselves, and each commit event bumps the counter read through SyncVersion.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace ZALRELIN.AppData.Device
{
    [System.Reflection.Obfuscation()]
    public class DataItemList<T, TI> : IList<TI>, ICollection, IDataItemList where T : IDataItem, TI
    {

        /// <summary>
        /// Backing store. The Listxxx members change it directly without raising item events.
        /// </summary>
        List<T> list;
        #region constructor
        public DataItemList()
        {
            list = new List<T>();
        }
        #endregion


        #region  Modifie ca用于外部使用的 === {

        #region accept/reject changes
        public void AcceptChanges()
        {
            // Iterates over a snapshot because accepted deletes remove themselves from the list
            // during the loop, which would break a live foreach.
            foreach (var item in list.ToArray())
            {
                item.AcceptChanges();
            }
        }

        public void RejectChanges()
        {
            // A snapshot again, because rolled-back Added items call back into ListRemove.
            foreach (var item in list.ToArray())
            {
                item.RejectChanges();
            }
        }
        #endregion

        #region 改变了的Items
        public T[] GetSubChanges(DataItemState mainItemState)
        {
            // Child changes depend on the parent's state. A newly added parent needs all children,
            // a modified parent only the changed ones, and any other parent none.
            if (mainItemState == DataItemState.Added)
            {
                return list.ToArray();
            }
            else if (mainItemState == DataItemState.Modified)
            {
                return this.GetChanges(DataItemState.Added | DataItemState.Deleted | DataItemState.Modified);
            }
            return new T[0];
        }

        public T[] GetChanges()
        {
            return GetChanges(DataItemState.Added | DataItemState.Deleted | DataItemState.Modified);
        }

        public bool Modified
        {
            get
            {
                // Treats DataItemState as bit flags: an item counts when its state shares a bit
                // with this mask.
                DataItemState state = DataItemState.Added | DataItemState.Deleted | DataItemState.Modified;
                foreach (var item in list)
                {
                    if ((item.ItemState & state) != 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public T[] GetChanges(DataItemState states)
        {
            // Sizing the list to Count avoids regrowth even when every item matches.
            List<T> dataList = new List<T>(this.Count);

            foreach (var item in list)
            {
                if ((item.ItemState & states) != 0)
                {
                    dataList.Add(item);
                }
            }

            return dataList.ToArray();
        }
        #endregion



        #region  基本数据集操作（增加、删除、修改）

        void IDataItemList.ListRemove(IDataItem item)
        {
            // Called by an item when an accepted delete or a rolled-back add takes it out. The
            // cast throws InvalidCastException for an item that is not a T.
            list.Remove((T)item);
        }

        public void ListAdd(T item)
        {
            // Attaches and stores the item, raising no events, unlike Add.
            item.Attach(this);
            list.Add(item);
        }

        public void ListRemove(T item)
        {
            list.Remove(item);
        }

        public void ListRemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        public void ListClear()
        {
            // Bumps SyncVersion so that a clear still changes the version, but raises no item
            // events.
            IncVersion();
            list.Clear();
        }

        #endregion

        #region  ModifieType = T === {

        /// <summary>
        /// Attaches before raising ItemChanging so handlers see the item as Added rather than
        /// Detached. For DataItem, the second Attach inside ListAdd only sets the same owner again.
        /// </summary>
        private void AddInternal(T item)
        {

            //在属性里添加
            item.Attach(this);

            ((IDataItemList)this).RaiseItemChanging(item, DataItemAction.Add);

            ListAdd(item);

            ((IDataItemList)this).RaiseItemChanged(item, DataItemAction.Add);
        }

        private void RemoveInternal(T item)
        {
            // An item added since the last commit is dropped at once without events. Any other
            // item goes through Delete and stays listed as Deleted until AcceptChanges or
            // RejectChanges.
            if (item.ItemState == DataItemState.Added)
            {
                ListRemove(item);
            }
            else
            {
                item.Delete();
            }
        }

        #endregion
        #endregion

        #region --IList<TI> Members ---
        public void Add(TI item)
        {
            // Casting TI to T throws InvalidCastException if the item is not a T.
            AddInternal((T)item);
        }

        /// <summary>
        /// Follows the same attach-then-notify order as AddInternal, but at a given position.
        /// </summary>
        public void Insert(int index, T item)
        {
            //在属性里添加
            item.Attach(this);
            ((IDataItemList)this).RaiseItemChanging(item, DataItemAction.Add);
            list.Insert(index, item);
            ((IDataItemList)this).RaiseItemChanged(item, DataItemAction.Add);
        }

        public void Insert(int index, TI item)
        {
            Insert(index, (T)item);
        }

        public bool Remove(TI item)
        {
            // Returns true once the item is found, even though a non-Added item is only marked
            // Deleted and still counts in Count.
            bool flag = (this.IndexOf(item) >= 0);
            if (flag)
            {
                this.RemoveInternal((T)item);
            }
            return flag;
        }

        public void RemoveAt(int index)
        {
            RemoveInternal(list[index]);
        }

        public void Clear()
        {
            // Uses a snapshot because Added items leave the list during the loop. After Clear,
            // previously committed items are still listed, now as Deleted.
            foreach (T item in list.ToArray())
            {
                this.RemoveInternal(item);
            }
        }

        public int IndexOf(TI item)
        {
            return list.IndexOf((T)item);
        }

        public bool Contains(TI item)
        {
            return list.Contains((T)item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        public void CopyTo(TI[] array, int arrayIndex)
        {
            // Copies element by element because List<T>.CopyTo only fills a T[]. The array needs
            // room for Count items from arrayIndex on, or the indexer throws.
            for (int i = 0; i < list.Count; i++)
            {
                array[i + arrayIndex] = list[i];
            }
        }

        public void CopyTo(System.Array array, Int32 arrayIndex)
        {
            ((ICollection)list).CopyTo(array, arrayIndex);
        }

        public TI this[int index]
        {
            get
            {
                return list[index];
            }
            set
            {
                // The new item is attached, so its later changes are tracked like any other.
                T item = (T)value;
                item.Attach(this);
                // Replacing an item here raises no change events, unlike Insert.
                list[index] = item;
            }
        }

        public int Count
        {
            get
            {
                return list.Count;
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return ((IList)list).IsReadOnly;
            }
        }
        public bool IsSynchronized
        {
            get
            {
                return ((ICollection)list).IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return ((ICollection)list).SyncRoot;
            }
        }



        /// <summary>
        /// Struct adapter that yields each T as TI. Dispose does nothing, and Reset forwards to the
        /// wrapped enumerator.
        /// </summary>
        [Serializable]
        public struct TIEnumerator : IEnumerator<TI>, IDisposable
        {
            IEnumerator<T> list;
            internal TIEnumerator(IEnumerator<T> list)
            {
                this.list = list;
            }

            public void Dispose()
            {
            }

            public bool MoveNext()
            {
                return list.MoveNext();
            }

            public TI Current
            {
                get
                {
                    return list.Current;
                }
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return list.Current;
                }
            }

            void System.Collections.IEnumerator.Reset()
            {
                list.Reset();
            }
        }

        public IEnumerator<TI> GetEnumerator()
        {
            return new TIEnumerator(list.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator comes straight from the list, not through TIEnumerator.
            return ((IEnumerable)list).GetEnumerator();
        }
        #endregion

        #region Row 行为通知 =========== {
        void IDataItemList.RaiseItemChanging(IDataItem row, DataItemAction action)
        {
            // Explicit members used by items. Each wraps its arguments and goes through a virtual
            // On method, so a subclass can intercept the notification.
            DataItemChangeEventArgs e = new DataItemChangeEventArgs(row, action);
            this.OnItemChanging(e);
        }

        void IDataItemList.RaiseItemChanged(IDataItem row, DataItemAction action)
        {
            DataItemChangeEventArgs e = new DataItemChangeEventArgs(row, action);
            this.OnItemChanged(e);
        }

        void IDataItemList.RaiseItemCommited(IDataItem row, DataItemState state)
        {
            DataItemCommitedEventArgs e = new DataItemCommitedEventArgs(row, state);
            this.OnItemCommited(e);
        }

        public event DataItemChangeEventHandler ItemChanging;

        protected virtual void OnItemChanging(DataItemChangeEventArgs e)
        {
            // Copies the delegate first, so an unsubscribe between the null check and the call
            // cannot leave it null.
            DataItemChangeEventHandler handler = ItemChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event DataItemChangeEventHandler ItemChanged;

        protected virtual void OnItemChanged(DataItemChangeEventArgs e)
        {
            DataItemChangeEventHandler handler = ItemChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event DataItemCommitedEventHandler ItemCommited;

        protected virtual void OnItemCommited(DataItemCommitedEventArgs e)
        {
            DataItemCommitedEventHandler handler = ItemCommited;
            if (handler != null)
            {
                handler(this, e);
            }

            // Bumps the version after the handlers run, so SyncVersion changes once per committed
            // item.
            IncVersion();
        }
        #endregion

        #region  数据集同步辅助
        int version;

        public int IncVersion()
        {
            // Pre-increment returns the new value. Past int.MaxValue it wraps to int.MinValue in
            // the default unchecked context.
            return ++version;
        }

        /// <summary>
        /// 用于与其它数据源同步的集
        /// </summary>
        public int SyncVersion
        {
            get
            {
                return this.version;
            }
        }
        #endregion

    }
}
