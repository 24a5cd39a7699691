/*
 * Owns one Android WeChat data set: the message, deleted-message and account paths, the account
 * identity, and the thread list and contact list. Both lists are created in the constructor and
 * keep a reference back to this manager. The typed Threads property loads the threads on demand
 * and blocks until loading ends. Load and LoadContactsTask start loading and return at once.
 * MsgTotalCount uses the thread list's cached statistic when it is clean and otherwise counts the
 * messages of loaded threads. Dispose disposes and clears both lists and drops them.
 */
using System;
using ZALRELIN.AppData.Device.Base;

namespace ZALRELIN.AppData.Device.IOS
{
    internal class AndroidWeChatManager : IWeChatManager, IDisposable
    {
        private AndroidWeChatThreadList threads;
        private AndroidWeChatContactItemList contacts;
        private WeChatAccount wechatAccount; 
        private string imei;
        private string uid;
        private string messagePath;
        private string accountPath;
        private string deleteMessagePath;
        private string password;

        /// <summary>
        /// The second argument is the deleted-message path and the third is the account path, which
        /// ContactPath later returns; swapping them swaps the two sources.
        /// </summary>
        public AndroidWeChatManager(string messagePath,string deleteMessagePath, string accountPath)
        {
            this.messagePath = messagePath;
            this.accountPath = accountPath;
            this.deleteMessagePath = deleteMessagePath;
            threads = new AndroidWeChatThreadList(this);
            contacts = new AndroidWeChatContactItemList(this);
            wechatAccount = new WeChatAccount();
        }

        /// <summary>
        /// The finalizer passes false, and all release work sits under disposing, so finalization
        /// leaves the managed lists to the garbage collector.
        /// </summary>
        ~AndroidWeChatManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer is not needed, so it is suppressed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each list first disposes its items, then is cleared, then its field is nulled, which
        /// makes a second Dispose a no-op. Afterwards the typed Threads getter builds and loads a
        /// new list, while Contacts returns null and MsgTotalCount fails on the null thread list.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (threads != null)
                {
                    threads.Dispose();
                    threads.Clear();
                    threads = null;
                }

                if (contacts != null)
                {
                    contacts.Dispose();
                    contacts.Clear();
                    contacts = null;
                }

                if (wechatAccount != null)
                {
                    wechatAccount = null;
                }
            }
        }

        /// <summary>
        /// Reads the threads field directly, so it never triggers a load. For example, when the
        /// statistic is dirtied and two loaded threads hold 3 and 5 messages, it returns 8. When
        /// the statistic is dirtied and the threads are not Loaded, it returns 0.
        /// </summary>
        public int MsgTotalCount
        {
            get
            {
                if(!threads.StatItem.IsDirtied)
                {
                    return threads.StatItem.Count;
                }
                else
                {
                    if(threads.SyncState == SyncState.Loaded)
                    {
                        int count = 0;
                        foreach(var item in threads)
                            count +=  item.WeChatMsgItems.Count;
                        return count;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        public AndroidWeChatThreadList Threads
        {
            get 
            {
                // GetLoadTask returns null when the list is already Loaded, so this only waits
                // when a load was actually started. Any caller of this getter blocks until that
                // load finishes.
                if (threads == null || threads.SyncState != SyncState.Loaded)
                {
                    if (threads == null)
                        threads = new AndroidWeChatThreadList(this);
                    IAsyncTask task = threads.Load(null, null);
                    if (task != null)
                        task.WaitDone();
                }
                return threads;
                
            }
        }

        /// <summary>
        /// The interface view returns the field as it is, with no load and no wait, unlike the
        /// typed property above.
        /// </summary>
        IWeChatThreadList IWeChatManager.Threads
        {
            get
            {
                return threads;
            }
        }

        public AndroidWeChatContactItemList Contacts
        {
            get
            {
                return contacts;
            }
        }

        IWeChatContactItemList IWeChatManager.Contacts
        {
            get
            {
                return contacts;
            }
        }

        public IAsyncTask LoadContactsTask(SyncCompletedHandler completed, object userstate)
        {
            return contacts.Load(completed, userstate);
        }

        /// <summary>
        /// bLoadDeleted is passed on to the thread list; the contact list is not loaded here.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState,bool bLoadDeleted)
        {
            return threads.Load(completed, userState,bLoadDeleted);
        }

        /// <summary>
        /// Replaces the account object, so a reference a caller got earlier from Account no longer
        /// reflects the new values.
        /// </summary>
        public void SetWeChatAccount(string wechatid , string phonenumber, string name)
        {
            wechatAccount = new WeChatAccount(wechatid, phonenumber, name);
        }

        public string MessagePath
        {
            get { return messagePath; }
            set { messagePath = value; }
        }

        /// <summary>
        /// ContactPath reads and writes the accountPath field given as the third constructor
        /// argument.
        /// </summary>
        public string ContactPath
        {
            get { return accountPath; }
            set { accountPath = value; }
        }

        /// <summary>
        /// The setter builds a new WeChatAccount from Id, PhoneNumber, Name and HeadImage of the
        /// value, so it keeps no reference to the given object; a null value throws.
        /// </summary>
        public IWeChatAccount Account
        {
            get
            {
                return wechatAccount;
            }
            set
            {
                wechatAccount = new WeChatAccount(value.Id, value.PhoneNumber, value.Name);
                wechatAccount.HeadImage = value.HeadImage;
            }
        }

        public string IMEI
        {
            get { return imei; }
            set { imei = value; }
        }
        public string Uid
        {
            get { return uid; }
            set { uid = value; }
        }

        /// <summary>
        /// Read-only; only the constructor sets it.
        /// </summary>
        public string DeleteMessagePath
        {
            get { return deleteMessagePath; }
        }
    }
}
