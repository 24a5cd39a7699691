/*
 * Holds the in-memory contact items of one AndroidWeChatManager and lets callers load, look up and
 * add them. Load creates an AndroidLoadWeChatContactListTask over this list, starts it and returns
 * it, so filling the list happens through that task. Add builds each item with the field-by-field
 * contact constructor and appends it. Find scans the items in list order. The save methods return
 * null tasks. Dispose disposes every item but leaves them in the list; the manager clears the list
 * afterwards.
 */
using System;
using ZALRELIN.AppData.Device.Base;
using ZALRELIN.AppData.IOS.WeChat;
using System.Diagnostics;

namespace ZALRELIN.AppData.Device.IOS
{
    internal class AndroidWeChatContactItemList : DataItemList<AndroidWeChatContactItem, IWeChatContactItem>, IWeChatContactItemList
    {
        private AndroidWeChatManager wechatManager;
        private SyncState syncState;
        int autoId;
        /// <summary>
        /// Fixed to true in the constructor and exposed only through LoadAllMsg.
        /// </summary>
        bool isLoadAll;

        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidWeChatContactItemList"/> class.
        /// </summary>
        internal AndroidWeChatContactItemList(AndroidWeChatManager manager)
        {
            this.wechatManager = manager;
            isLoadAll = true;
        }

        /// <summary>
        /// Asynchronously loads all contact item
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // The task is started before it is returned, so a caller gets a running task it can
            // wait on, or ignore if it passes a callback.
            AndroidLoadWeChatContactListTask task = new AndroidLoadWeChatContactListTask(this, false, callback, userState);
            task.Start();
            return task;
        }

        IWeChatContactItem IWeChatContactItemList.Find(string userName)
        {
            return Find(userName);
        }

        /// <summary>
        /// Matches on WeChatId, not UserName, despite the parameter name, and ignores case. Items
        /// with a null WeChatId are skipped. The first match in list order wins, and null is
        /// returned when nothing matches.
        /// </summary>
        public AndroidWeChatContactItem Find(string userName)
        {
            foreach (AndroidWeChatContactItem item in this)
            {
                if (item.WeChatId != null && item.WeChatId.Equals(userName, StringComparison.InvariantCultureIgnoreCase))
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
            // Forwards with no per-item callback.
            return Save(callback, null, userState);
        }

        public IAsyncTask Save( SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            return GetSaveTask(completed, itemCallback, userState);
        }

        internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCallback,
                                       object userState)
        {
            return null;
        }

        public AndroidWeChatContactItem Add(string wechatid, string userName, int type, int flag, string encodename, byte[] contactlocal, byte[] contactother, byte[] contactremark, byte[] headimage, byte[] profile, byte[] social, byte[] chatroom, byte[] brand)
        {
            AndroidWeChatContactItem item = new AndroidWeChatContactItem(this.wechatManager, wechatid, userName, type, flag, encodename, contactlocal, contactother, contactremark, headimage, profile, social, chatroom, brand);
            // No duplicate check is made, so two items with the same WeChatId can coexist and Find
            // returns the one added first.
            Add(item);
            return item;
        }

        IWeChatContactItem IWeChatContactItemList.Add(string wechatid, string userName, int type, int flag, string encodename, byte[] contactlocal, byte[] contactother, byte[] contactremark, byte[] headimage, byte[] profile, byte[] social, byte[] chatroom, byte[] brand)
        {
            return Add(wechatid, userName, type, flag, encodename, contactlocal, contactother, contactremark, headimage, profile, social, chatroom, brand);
        }

        public SyncState SyncState
        {
            get { return syncState; }
            // Only code in this assembly can change the state, for example to mark the list
            // Loaded.
            internal set { syncState = value; }
        }

        public AndroidWeChatManager Owner
        {
            get { return this.wechatManager; }
        }

        public bool LoadAllMsg
        {
            get { return isLoadAll; }
        }

        /// <summary>
        /// If one item throws, the remaining items are not disposed; only the exception message is
        /// traced. The items stay in the list, which is why AndroidWeChatManager.Dispose calls
        /// Clear afterwards.
        /// </summary>
        public void Dispose()
        {
            try
            {
                foreach (var item in this)
                {
                    (item as AndroidWeChatContactItem).Dispose();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
    }
}
