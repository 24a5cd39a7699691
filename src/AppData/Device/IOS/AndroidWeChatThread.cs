/*
 * Represents one chat thread: the chat record sits in the base class, and the thread owns a list
 * of its messages. It tracks the highest local message id so that new messages get the next one.
 * Both constructors create the message list and subscribe to its ItemChanged, so adding, changing
 * or deleting a message marks the thread modified. Load starts a plain AsyncTask built only from
 * the callback and user state, and both save methods return null. Dispose disposes and clears the
 * messages before emptying the record.
 */
using System;
using ZALRELIN.AppData.Device.Base;
using ZALRELIN.AppData.Device.IOS;
using ZALRELIN.AppData.IOS;
using ZALRELIN.AppData.IOS.WeChat;

namespace ZALRELIN.AppData.Device.IOS
{
    /// <summary>
    /// Represents a WeChat message thread.
    /// </summary>
    internal class AndroidWeChatThread : BaseWeChatMessageThreadItem<BaseWeChatChatRecord>, IWeChatThread
    {
        private AndroidWeChatManager owner;
        private AndroidWeChatMsgItemList items;
        internal int autoid;
        /// <summary>
        /// Starts at 0. UpdateLocalId only raises it, and IncLocalId raises it by one per new
        /// message.
        /// </summary>
        internal int maxlocalid;

        internal AndroidWeChatThread(AndroidWeChatManager owner)
        {
            this.owner = owner;
            items = new AndroidWeChatMsgItemList(this);
            items.ItemChanged += OnMsgItemChanged;
        }

        internal AndroidWeChatThread(AndroidWeChatManager owner, BaseWeChatChatRecord record)
            : base(record)
        {
            this.owner = owner;
            items = new AndroidWeChatMsgItemList(this);
            items.ItemChanged += OnMsgItemChanged;
        }

        /// <summary>
        /// For example, with maxlocalid at 5, UpdateLocalId(3) leaves it at 5, UpdateLocalId(9)
        /// sets it to 9, and the next IncLocalId returns 10. Reporting existing ids here first
        /// keeps new local ids from reusing them.
        /// </summary>
        public void UpdateLocalId(int id)
        {
            if (id > maxlocalid)
                maxlocalid = id;
        }

        public int IncLocalId()
        {
            maxlocalid++;
            return maxlocalid;
        }

        /// <summary>
        /// Copies the chat id, both resources and the time only; the message list is not copied. A
        /// source that is not an IWeChatThread is ignored.
        /// </summary>
        public void Assign(object source)
        {
            IWeChatThread thread = source as IWeChatThread;
            if (thread != null)
            {
                ChatId = thread.ChatId;
                StrRes = thread.StrRes;
                ByteRes = thread.ByteRes;
                Time = thread.Time;
            }
        }

        private void OnMsgItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
                case DataItemAction.Change:
                case DataItemAction.Delete:
                case DataItemAction.Add:
                    // Only an Unchanged thread is switched to modified, so a thread in any other
                    // state keeps that state. Other actions do not change the thread.
                    if (ItemState == DataItemState.Unchanged)
                        SetModified();
                    break;
            }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(completed, userState);
            task.Start();
            return task;
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        public AndroidWeChatManager Owner
        {
            get { return owner; }
        }

        public AndroidWeChatMsgItemList WeChatMsgItems
        {
            get { return items; }
        }

        IWeChatMsgItemList IWeChatThread.WeChatMsgItems
        {
            get { return items; }
        }

        /// <summary>
        /// Messages are disposed before the record is emptied. Record.msglist is cleared as well as
        /// dropped. Exceptions are traced instead of thrown.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (items != null)
                {
                    items.Dispose();
                    items.Clear();
                    items = null;
                }

                if (Record != null)
                {
                    Record.byres = null;
                    Record.chatid = null;
                    Record.chatidInfo = null;
                    if (null != Record.msglist)
                    {
                        Record.msglist.Clear();
                        Record.msglist = null;
                    }
                    Record.strres = null;
                    Record = null;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
        }
    }
}
