/*
 * Holds all chat threads of one AndroidWeChatManager, loads them through
 * AndroidLoadWeChatThreadListTask, and carries the StatItem the manager reads for its message
 * total. A load is started only when the list is not Loaded or a reload is forced; otherwise the
 * load methods return null, and callers must allow for that. Add creates threads with rising
 * autoid values and appends them through ListAdd. Find looks threads up by chat id, ignoring case.
 * Dispose disposes every thread but leaves them in the list.
 */
using System;
using System.Diagnostics;
using ZALRELIN.AppData.IOS;
using ZALRELIN.AppData.IOS.WeChat;

namespace ZALRELIN.AppData.Device.IOS
{
    internal class AndroidWeChatThreadList : DataItemList<AndroidWeChatThread, IWeChatThread>, IWeChatThreadList, IMobileStatistics, IDisposable
    {
        private AndroidWeChatManager owner;
        private SyncState syncState;
        /// <summary>
        /// Pre-incremented in Add, so the first thread gets 1.
        /// </summary>
        int autoid;
        private StatItem statItem;

        internal AndroidWeChatThreadList(AndroidWeChatManager owner)
        {
            this.owner = owner;
            this.statItem = new StatItem();
            // Starting dirtied makes MsgTotalCount count loaded messages rather than return the
            // stat count until something marks the statistic clean.
            this.statItem.IsDirtied = true;
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState,bool bLoadDeleted = false)
        {
            return GetLoadTask(false, callback, userState, bLoadDeleted);
        }

        public IAsyncTask GetLoadTask(bool forceReload, SyncCompletedHandler completed,object userState, bool bLoadDeleted = false)
        {
            // For example, with SyncState Loaded and forceReload false, no task is made and null
            // is returned; with forceReload true, a task is made and started even when already
            // Loaded.
            if (forceReload || this.SyncState != SyncState.Loaded)
            {
                AndroidLoadWeChatThreadListTask task = new AndroidLoadWeChatThreadListTask(this, forceReload, completed, userState,bLoadDeleted);
                task.Start();
                return task;
            }
            else
                return null;
        }

        /// <summary>
        /// GetLoadStat returns null, so no task is started and null is returned.
        /// </summary>
        public IAsyncTask LoadStat(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = GetLoadStat(completed, userState);
            if (task != null)
                task.Start();
            return task;
        }

        public AsyncTask GetLoadStat(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// Forces the next MsgTotalCount to recount messages instead of trusting the cached count.
        /// </summary>
        public void MarkStatDirtied()
        {
            statItem.IsDirtied = true;
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userStat)
        {
            return Save(callback, null, userStat);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            return GetSaveTask(completed, itemCallback, userState);
        }

        public AsyncTask GetSaveTask(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback,
                                     object userState)
        {
            return null;
        }

        int TimeComparer(WeChatThread a, WeChatThread b)
        {
            if (a.Time == DateTime.MinValue && a.WeChatMsgItems != null)
            {
                DateTime minTime = DateTime.MinValue;
                foreach (IWeChatThread item in a.WeChatMsgItems)
                {
                    if (item.Time > minTime)
                        minTime = item.Time;
                }
                a.Time = minTime;
            }
            if (b.Time == DateTime.MinValue && b.WeChatMsgItems != null)
            {
                DateTime minTime = DateTime.MinValue;
                foreach (IWeChatThread item in b.WeChatMsgItems)
                {
                    if (item.Time > minTime)
                        minTime = item.Time;
                }
                b.Time = minTime;
            }
            int result = a.Time.CompareTo(b.Time);
            if (result == 0)
            {
                result = a.autoid.CompareTo(b.autoid);
            }
            return result;
        }

        IWeChatThread IWeChatThreadList.Find(string chatid)
        {
            return Find(chatid);
        }

        /// <summary>
        /// Calls Equals on each thread's ChatId, so every thread in the list must have a non-null
        /// ChatId. The first match in list order is returned, or null.
        /// </summary>
        public AndroidWeChatThread Find(string chatid)
        {
            foreach (AndroidWeChatThread item in this)
            {
                if (item.ChatId.Equals(chatid, StringComparison.InvariantCultureIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }

        public AndroidWeChatThread Add(string chatid, DateTime modifytime, string strres, byte[] byres)
        {
            AndroidWeChatThread item = new AndroidWeChatThread(owner);
            // The third thread added gets autoid 3. There is no duplicate check on chatid, so Find
            // returns the earlier of two threads with the same chatid.
            item.autoid = ++autoid;
            item.ChatId = chatid;
            item.StrRes = strres;
            item.ByteRes = byres;
            item.Time = modifytime;
            ListAdd(item);
            return item;
        }

        IWeChatThread IWeChatThreadList.Add(string chatid, DateTime modifytime, string strres, byte[] byres)
        {
            return Add(chatid, modifytime, strres, byres);
        }


        public AndroidWeChatManager Owner
        {
            get { return owner; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
            internal set { syncState = value; }
        }

        public StatItem StatItem
        {
            get { return statItem; }
        }
        IStatItem IMobileStatistics.StatItem
        {
            get { return statItem; }
        }

        /// <summary>
        /// An exception stops the loop, so later threads are not disposed; only its message is
        /// traced.
        /// </summary>
        public void Dispose()
        {
            try
            {
                foreach(var item in this)
                {
                    (item as AndroidWeChatThread).Dispose();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
    }
}
