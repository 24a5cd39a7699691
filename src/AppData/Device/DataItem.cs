/*
 * Tracks one record's edit state by holding up to three references of type T: an original, a
 * current record and an edit copy. ItemState is worked out only from whether the original and
 * current references are null or the same object, so every method changes state by reassigning
 * references rather than by storing a flag. Each change is reported to the owning IDataItemList
 * before and after it happens, and commits are reported too. The owner is also asked to drop the
 * item once a delete is accepted or an add is rolled back. EndEdit, AcceptChanges, RejectChanges
 * and Delete do nothing until Attach sets an owner, and SetAdded and SetModified throw.
 */
using System;


namespace ZALRELIN.AppData.Device
{
    /// <summary>
    /// 这是一个比较简单的实现。给EntityDataItem增加一个DataItem的机制。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class DataItem<T> : IDataItem where T : class, ICloneable, new()
    {


        private IDataItemList owner;

        /// <summary>
        /// Original record. It is the same object as newRecord when the item is unchanged, and null
        /// for an item added since the last commit.
        /// </summary>
        private T oldRecord;
        private T newRecord;

        /// <summary>
        /// Edit buffer filled by BeginEdit with a clone of newRecord. A non-null value means an
        /// edit is pending, and Record then reads from it.
        /// </summary>
        private T tempRecord;

        #region  constructor
        public DataItem()
        {
            // With no original record, a new item reports Added as soon as it is attached, and
            // Detached until then.
            this.newRecord = new T();
        }

        public DataItem(T record)
        {
            if (record == null)
            {
                // A null argument is replaced with a fresh record, so newRecord is never null
                // after construction.
                record = new T();
            }

            this.newRecord = record;
        }
        #endregion

        #region  Attach/Detach 附加和分离与表的DataRow的连接 ----------{
        /// <summary>
        /// 附加到行集
        /// </summary>
        /// <param name="list">行集</param>
        public void Attach(IDataItemList list)
        {
            owner = list;
        }

        /// <summary>
        /// 从行集分离
        /// </summary>
        public void Detach()
        {
            // Clears the original and any pending edit along with the owner, so a re-attached item
            // reports Added.
            tempRecord = null;
            oldRecord = null;
            owner = null;
        }
        #endregion

        #region  Accept/Reject 行为，这归纳到数据行集里，如果有编辑事件发生

        /// <summary>
        /// 准备编辑
        /// </summary>
        public void BeginEdit()
        {
            // Calling this again before EndEdit discards the earlier pending edit. For a deleted
            // item (newRecord null), tempRecord stays null and EndEdit does nothing.
            tempRecord = CopyRecord(newRecord);
        }

        /// <summary>
        /// 结束编辑，将编辑值赋到正式值上
        /// </summary>
        public void EndEdit()
        {
            // Without an owner the edit stays pending: tempRecord is kept and Record keeps
            // returning it.
            if (owner != null && newRecord != null && tempRecord != null)
            {
                owner.RaiseItemChanging(this, DataItemAction.Change);
                // The clone is a different object from oldRecord, so an Unchanged item now reports
                // Modified even if no field was altered.
                newRecord = tempRecord;
                tempRecord = null;
                owner.RaiseItemChanged(this, DataItemAction.Change);
            }
        }

        /// <summary>
        /// 取消编辑
        /// </summary>
        public void CancelEdit()
        {
            tempRecord = null;
        }

        /// <summary>
        /// 提交，如果状态发生变化，将会出发AcceptChanges。这里将会状态重置
        /// </summary>
        public void AcceptChanges()
        {
            // Pending edits are applied first so that they are part of the commit.
            EndEdit();

            if (owner != null && newRecord != oldRecord)
            {
                // The state is captured before the commit because the commit event reports the
                // prior state, and a Deleted item must then be removed.
                DataItemState oldState = this.ItemState;
                owner.RaiseItemChanging(this, DataItemAction.Commit);
                // Making both references the same object turns an Added or Modified item into
                // Unchanged.
                this.oldRecord = this.newRecord;
                owner.RaiseItemChanged(this, DataItemAction.Commit);
                owner.RaiseItemCommited(this, oldState);
                if (oldState == DataItemState.Deleted)
                {
                    // For a deleted item both references are now null, so once it is removed from
                    // the list it no longer counts as a change.
                    this.newRecord = null;
                    owner.ListRemove(this);
                }
            }
        }

        /// <summary>
        /// 克隆DataRecord
        /// </summary>
        /// <param name="srcRecord">要克隆的DataRecord</param>
        /// <returns>返回目标的DataRecord</returns>
        private T CopyRecord(T srcRecord)
        {
            if (srcRecord != null)
            {
                return (T)srcRecord.Clone();
            }
            return null;
        }

        /// <summary>
        /// 撤消
        /// </summary>
        public void RejectChanges()
        {
            CancelEdit();

            if (owner != null && newRecord != oldRecord)
            {
                owner.RaiseItemChanging(this, DataItemAction.Rollback);
                // A Modified or Deleted item gets its original back and becomes Unchanged.
                if (oldRecord != null)
                {
                    newRecord = oldRecord;
                }

                owner.RaiseItemChanged(this, DataItemAction.Rollback);
                // An Added item has no original, so rolling it back drops it from the list and
                // leaves both references null.
                if (oldRecord == null)
                {
                    this.newRecord = null;
                    owner.ListRemove(this);
                }
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
            if (owner != null && newRecord != null)
            {
                owner.RaiseItemChanging(this, DataItemAction.Delete);
                // A modified item keeps its original record, so a rollback restores that.
                if (oldRecord == null)
                {
                    oldRecord = newRecord;
                }
                newRecord = null;
                owner.RaiseItemChanged(this, DataItemAction.Delete);
            }
        }

        /// <summary>
        /// 设为添加
        /// </summary>
        public void SetAdded()
        {
            // Only an Unchanged item passes this check, and that state requires an owner, so the
            // owner calls below never run on null.
            if (this.ItemState != DataItemState.Unchanged)
            {
                throw new Exception("SetAddedAndModifiedCalledOnnonUnchanged");
            }

            owner.RaiseItemChanging(this, DataItemAction.Change);
            oldRecord = null;
            owner.RaiseItemChanged(this, DataItemAction.Change);
        }

        /// <summary>
        /// 设为修改
        /// </summary>
        public void SetModified()
        {
            // An Added item already counts as a change, so this returns without raising events.
            if (this.ItemState == DataItemState.Added)
            {
                //do nothing
                return;
            }

            if (this.ItemState != DataItemState.Unchanged)
            {
                throw new Exception("SetAddedAndModifiedCalledOnnonUnchanged");
            }

            owner.RaiseItemChanging(this, DataItemAction.Change);
            // Assigning a clone rather than the same reference is what makes ItemState report
            // Modified.
            newRecord = CopyRecord(oldRecord);
            owner.RaiseItemChanged(this, DataItemAction.Change);
        }
        #endregion

        #region 数据访问 ---
        /// <summary>
        /// 访问记录数据，如果是编辑中，则访问编辑数据
        /// </summary>
        public T Record
        {
            get
            {
                // Reads a pending edit first, then the current record, then the original, so a
                // Deleted item still exposes its original data.
                if (tempRecord != null)
                {
                    return tempRecord;
                }
                else if (newRecord != null)
                {
                    return newRecord;
                }
                else if (oldRecord != null)
                {
                    return oldRecord;
                }
                else
                {
                    return default(T);
                }

            }
            protected set
            {
                // Replaces the current record directly, with no events and without touching
                // oldRecord.
                newRecord = value;
            }
        }

        /// <summary>
        /// 访问原始记录数据
        /// </summary>
        public T OriginalRecord
        {
            get
            {
                if (oldRecord == null)
                {
                    throw new Exception("NoOriginalData");
                }

                return oldRecord;
            }
        }

        /// <summary>
        /// 访问当前记录数据
        /// </summary>
        public T CurrentRecord
        {
            get
            {
                if (newRecord == null)
                {
                    throw new Exception("NoCurrentData");
                }

                return newRecord;
            }
        }
        #endregion

        #region 状态判断 --
        /// <summary>
        /// 获取状态
        /// </summary>
        public DataItemState ItemState
        {
            get
            {
                // Example: after construction and Attach, old is null and new is set, which gives
                // Added. AcceptChanges makes them the same object, which gives Unchanged. Delete
                // then sets new to null, which gives Deleted.
                if (owner == null)
                {
                    return DataItemState.Detached;
                }
                if (oldRecord == newRecord)
                {
                    if (oldRecord == null)
                    {
                        return DataItemState.Detached;
                    }
                    return DataItemState.Unchanged;
                }
                if (oldRecord == null)
                {
                    return DataItemState.Added;
                }
                if (newRecord == null)
                {
                    return DataItemState.Deleted;
                }
                return DataItemState.Modified;
            }
        }

        public bool HasChange
        {
            get
            {
                // True for Added, Modified and Deleted items. It compares references, not field
                // values.
                return oldRecord != newRecord;
            }
        }
        #endregion



    }
}
