/*
 * Holds the messages of one thread, or, when built from a manager, a list with no owning thread.
 * It supports lookup by server id and adding new messages. Add gives each new message two
 * counters: a LocalId from the owning thread's IncLocalId, and an autoid from this list's own
 * counter for ordering messages with equal times. Load and the save methods return null. Dispose
 * disposes every message but leaves them in the list; the thread clears it afterwards.
 */
using System;
using System.Diagnostics;
using ZALRELIN.AppData.Device.Base;
using ZALRELIN.AppData.IOS.WeChat;

namespace ZALRELIN.AppData.Device.IOS
{
    internal class AndroidWeChatMsgItemList : DataItemList<AndroidWeChatMsgItem, IWeChatMsgItem>, IWeChatMsgItemList
    {
        private AndroidWeChatManager  wechatManager;
        private AndroidWeChatThread owner;
        private SyncState syncState;
        int autoId;
        bool isLoadAll;

        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidWeChatMsgItemList"/> class.
        /// </summary>
        /// <param name="thread"></param>
        internal AndroidWeChatMsgItemList(AndroidWeChatThread thread)
        {
            owner = thread;
            // AndroidWeChatThread sets its owner before it constructs this list, so thread.Owner
            // is already set when it is read here.
            wechatManager = thread.Owner;
            isLoadAll = false;
        }

        /// <summary>
        /// A list built this way has no owning thread. Add calls owner.IncLocalId, so adding
        /// messages needs a list built from a thread.
        /// </summary>
        internal AndroidWeChatMsgItemList(AndroidWeChatManager wechatManager)
        {
            this.wechatManager = wechatManager;
            isLoadAll = true;
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        IWeChatMsgItem IWeChatMsgItemList.Find(long serverid)
        {
            return Find(serverid);
        }

        /// <summary>
        /// Linear scan in list order; the first message with an equal ServerId wins, and null is
        /// returned when none matches.
        /// </summary>
        public AndroidWeChatMsgItem Find(long serverid)
        {
            foreach (AndroidWeChatMsgItem item in this)
            {
                if (item.ServerId == serverid)
                {
                    return item;
                }
            }
            return null;
        }

        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            base.OnItemChanged(e);
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            return GetSaveTask(completed, itemCallback, userState);
        }

        internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCallback,
                                       object userState)
        {
            return null;
        }

        private int TimeComparer(WeChatMsgItem a, WeChatMsgItem b)
        {
            int result = a.MsgTime.CompareTo(b.MsgTime);
            if (result == 0)
            {
                result = a.autoid.CompareTo(b.autoid);
            }
            return result;
        }

        public AndroidWeChatMsgItem Add(string chatid, int tableid, int localid, long serverid, DateTime modifytime, string msg, int status, int type, int des, string sender)
        {
            // The localid argument is ignored in favour of owner.IncLocalId(). For example, with
            // the thread's maxlocalid at 7, this message gets LocalId 8 and the thread's counter
            // becomes 8.
            AndroidWeChatMsgItem item = new AndroidWeChatMsgItem(owner, chatid, tableid, owner.IncLocalId(), serverid, modifytime, msg, status, type, des, sender);
            // The pre-increment starts at 1: the first message added gets autoid 1, the next 2,
            // and so on.
            item.autoid = ++autoId;
            Add(item);
            return item;
        }


        IWeChatMsgItem IWeChatMsgItemList.Add(string chatid, int tableid, int localid, long serverid, DateTime modifytime, string msg, int status, int type, int des, string sender)
        {
            return Add(chatid, tableid, localid, serverid, modifytime, msg, status, type, des, sender);
        }

        public SyncState SyncState
        {
            get { return syncState; }
            internal set { syncState = value; }
        }

        public AndroidWeChatThread Owner
        {
            get { return owner; }
        }

        public bool LoadAllMsg
        {
            get { return isLoadAll; }
        }

        /// <summary>
        /// An exception stops the loop, so later messages are not disposed; only its message is
        /// traced.
        /// </summary>
        public void Dispose()
        {
            try
            {
                foreach (var item in this)
                {
                    (item as AndroidWeChatMsgItem).Dispose();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
    }
}
