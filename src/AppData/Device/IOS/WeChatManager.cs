/*
 * Models a WeChat backup from an iOS device as a tree held in memory: a manager owns a
 * conversation list and a contact list, each conversation owns its message list, and each message
 * owns its attachment list. Loading is done by task classes that are handed these lists and fill
 * them through the Add methods, which also hand out ordering numbers and per-conversation local
 * ids. Reading Threads, or calling Load (contacts first, then conversations), blocks or starts
 * those tasks. Most fields live in shared record objects reached through Record, and Dispose walks
 * the same tree downward, clearing record fields and dropping references.
 */
using System;
using System.IO;
using System.Resources;
using System.ComponentModel;

namespace ZALRELIN.AppData.Device.IOS
{
	//IOS WeChat目录管理类
	internal class WeChatManager : IWeChatManager
	{
		/// <summary>
		/// Created in the constructor and set to null by Dispose(true); every member that reads it
		/// relies on that order.
		/// </summary>
		private WeChatThreadList threads = null;
		public int MsgTotalCount
		{
			// Never starts a load. If the stat item is dirty, the count is summed from the loaded
			// messages, e.g. two threads holding 3 and 4 messages give 7; if it is dirty but not
			// loaded, 0; otherwise the cached StatItem.Count is trusted.
			get
			{
				if (threads.StatItem.IsDirtied)
				{
					if (threads.SyncState == SyncState.Loaded)
					{
						int nCount = 0;
						foreach (WeChatThread thread in threads)
							nCount += thread.WeChatMsgItems.Count;
						return nCount;
					}
					else
						return 0;
				}
				else
					return threads.StatItem.Count;
			}
		}

		public WeChatThreadList Threads
		{
			// Loads on demand and blocks the caller until the list is loaded, so the first read
			// can take as long as the whole load task.
			get
			{
				if (threads == null || threads.SyncState != SyncState.Loaded)
				{
					if (threads == null)
						threads = new WeChatThreadList(this);
					// Load returns null when the list is already loaded, which is why the task is
					// checked before waiting on it.
					IAsyncTask task = threads.Load(null, null, false);
					if (task != null)
						task.WaitDone();
				}

				return threads;
			}
		}
		IWeChatThreadList IWeChatManager.Threads
		{
			// Unlike the public Threads property, this returns the list in whatever state it is in
			// and does not trigger a load.
			get { return threads; }
		}


		private WeChatContactItemList contacts = null;
		public WeChatContactItemList Contacts
		{
			get
			{
				return contacts;
			}
		}
		IWeChatContactItemList IWeChatManager.Contacts
		{
			get { return contacts; }
		}

		/// <summary>
		/// Each call starts a fresh contact load task, because the contact list's Load does not
		/// check whether it is already loaded.
		/// </summary>
		public IAsyncTask LoadContactsTask(SyncCompletedHandler completed, object userstate)
		{
			return contacts.Load(completed, userstate);
		}

		public IAsyncTask Load(SyncCompletedHandler completed, object userState, bool bLoadDeleted)
		{
			// Contacts are loaded and awaited on this thread first, so they are already in place
			// when the conversation load task starts; only the conversation load runs
			// asynchronously for the caller.
			contacts.Load(null, null).WaitDone();

			return threads.Load(completed, userState, bLoadDeleted);
		}

		/// <summary>
		/// All three child objects are created here. AccountDir stays null until it is set, and
		/// WeChatAttachment's path constructor reads it.
		/// </summary>
		public WeChatManager(string backuppath, string uuid)
		{
			this.backuppath = backuppath;
			this.uuid = uuid;

			threads = new WeChatThreadList(this);
            contacts = new WeChatContactItemList(this);
            wechatAccount = new WeChatAccount();
        }

		~WeChatManager()
		{
			// Only the disposing branch releases anything, and the finalizer passes false, so
			// collection releases nothing through this path.
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(threads!=null)
				{
					// Each list disposes its items before being cleared, because Clear alone would
					// drop the items without their Dispose running.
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
		/// Replaces the account object rather than editing it, so a reference taken earlier through
		/// Account keeps the old values.
		/// </summary>
		public void SetWeChatAccount(string wechatid, string phonenumber, string name)
		{
			wechatAccount = new WeChatAccount(wechatid, phonenumber, name);
		}

		private string backuppath;
		public string BackupPath
		{
			get { return backuppath; }
			set { backuppath = value; }
		}

		private string uuid;
		public string UUID
		{
			get { return uuid; }
			set { uuid = value; }
		}

		private WeChatAccount wechatAccount;
		public IWeChatAccount Account
		{
			get { return wechatAccount; }
			// Stores a copy built from Id, PhoneNumber and Name only. HeadImage is not carried
			// over, and later changes to the passed object do not reach the manager.
			set { wechatAccount = new WeChatAccount(value.Id, value.PhoneNumber, value.Name); }
		}

		private string accountdir;
		/// <summary>
		/// Root directory of the account's files; WeChatAttachment combines it with a message's
		/// chat id and local id when it builds its record.
		/// </summary>
		public string AccountDir
		{
			get { return accountdir; }
			set { accountdir = value; }
		}
	}

	//微信账号类
	internal class WeChatAccount : IWeChatAccount
	{
		private string wechatid;
		public string Id
		{
			get { return wechatid; }
			set { wechatid = value; }
		}

		private string phonenumber;
		public string PhoneNumber
		{
			get { return phonenumber; }
			set { phonenumber = value; }
		}

		private string wechatname;
		public string Name
		{
			get { return wechatname; }
			set { wechatname = value; }
		}

		private string headimage;
		public string HeadImage
		{
			get { return headimage; }
			set { headimage = value; }
		}

		public WeChatAccount()
		{
		}

		/// <summary>
		/// HeadImage is left unset; only the three identifying fields are filled.
		/// </summary>
		public WeChatAccount(string id, string phonenumber, string name)
		{
			this.wechatid = id;
			this.phonenumber = phonenumber;
			this.wechatname = name;
		}
	}

	//微信会话链表类
	internal class WeChatThreadList : DataItemList<WeChatThread, IWeChatThread>, IWeChatThreadList, IMobileStatistics
	{
		/// <summary>
		/// Back reference handed to every WeChatThread that Add creates, so that threads and their
		/// messages can reach the manager.
		/// </summary>
		private WeChatManager owner;

		private SyncState syncState = SyncState.None;

		/// <summary>
		/// Counter behind Add; it only grows and is never reset by Clear or reload, so values stay
		/// unique for this list's lifetime.
		/// </summary>
		private int autoid = 0;

		internal WeChatThreadList(WeChatManager owner)
		{
			// The stat item starts dirty, so MsgTotalCount counts messages directly rather than
			// trusting a stat count that has not been filled in.
			this.owner = owner;

			this.statItem = new StatItem();

			statItem.IsDirtied = true;
		}

		public IAsyncTask Load(SyncCompletedHandler callback, object userState, bool bLoadDeleted = false)
		{
			return GetLoadTask(false, callback, userState, bLoadDeleted);
		}

		/// <summary>
		/// A task is created and started only when forceReload is true or the list is not yet
		/// Loaded; otherwise null is returned and callers must allow for that.
		/// </summary>
		public IAsyncTask GetLoadTask(bool forceReload, SyncCompletedHandler completed, object userState, bool bLoadDeleted = false)
		{
			if (forceReload || this.SyncState != SyncState.Loaded)
			{
				AsyncTask task = new ZALRELIN.AppData.IOS.WeChat.LoadWeChatThreadListTask(this, forceReload, completed, userState, bLoadDeleted);
				task.Start();
				return task;
			}
			else
				return null;
		}

		/// <summary>
		/// GetLoadStat returns a task that has not been started, and this method starts it; both
		/// give null once the list is Loaded.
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
			if (this.SyncState != SyncState.Loaded)
				return new ZALRELIN.AppData.IOS.WeChat.LoadWeChatStatTask(this, false, completed, userState);
			else
				return null;
		}

		/// <summary>
		/// After this, MsgTotalCount recounts from the loaded messages rather than using the stat
		/// count.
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

		public AsyncTask GetSaveTask(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
		{
			return null;
		}

		//按照Time排序
		private int TimeComparer(WeChatThread a, WeChatThread b)
		{
			if(a.Time == DateTime.MinValue)
			{
				if (a.WeChatMsgItems != null)
				{
					DateTime lastTime = DateTime.MinValue;
					// Iterated as IWeChatThread, so each message in the list must also be castable
					// to that interface for the loop to run.
					foreach (IWeChatThread item in a.WeChatMsgItems)
					{
						if (item.Time > lastTime)
							lastTime = item.Time;
					}
					a.Time = lastTime;
				}
			}
			if(b.Time == DateTime.MinValue)
			{
				if (b.WeChatMsgItems != null)
				{
					DateTime lastTime = DateTime.MinValue;
					foreach (IWeChatThread item in b.WeChatMsgItems)
					{
						if (item.Time > lastTime)
							lastTime = item.Time;
					}
					b.Time = lastTime;
				}
			}

			int timeCmp = a.Time.CompareTo(b.Time);
			if (timeCmp == 0)
				timeCmp = a.autoid.CompareTo(b.autoid);
			return timeCmp;
		}

		IWeChatThread IWeChatThreadList.Find(string chatid)
		{
			return Find(chatid);
		}

		/// <summary>
		/// Linear scan, ignoring case; the first match wins if chat ids repeat, and null is
		/// returned when none matches.
		/// </summary>
		public WeChatThread Find(string chatid)
		{
			foreach (WeChatThread item in this)
			{
				if (item.ChatId.Equals(chatid, StringComparison.InvariantCultureIgnoreCase))
					return item;
			}

			return null;
		}

		public WeChatThread Add(string chatid, DateTime modifytime, string strres, byte[] byres)
		{
			WeChatThread thread = new WeChatThread(owner);
			// The ordering number is the counter after the increment, so the first thread added
			// gets 1.
			thread.autoid = ++autoid;//for stable sorting
			thread.ChatId = chatid;
			thread.StrRes = strres;
			thread.ByteRes = byres;
			// The caller's modify time becomes the thread's sort time; passing DateTime.MinValue
			// lets TimeComparer derive a time from the messages instead.
			thread.Time = modifytime;
			ListAdd(thread);

			return thread;
		}
		IWeChatThread IWeChatThreadList.Add(string chatid, DateTime modifytime, string strres, byte[] byres)
		{
			return Add(chatid, modifytime, strres, byres);
		}

		public WeChatManager Owner
		{
			get { return owner; }
		}

		public SyncState SyncState
		{
			get { return syncState; }
			// Only code inside this assembly, such as the load tasks, can change the state that
			// GetLoadTask and GetLoadStat test.
			internal set
			{
				syncState = value;
			}
		}


		private StatItem statItem;
		public StatItem StatItem
		{
			get { return statItem; }
		}
		IStatItem IMobileStatistics.StatItem
		{
			get { return statItem; }
		}

		public void Dispose()
		{
            // Any exception is logged and stops the loop, so threads after the one that failed are
            // not disposed.
            try
            {
                foreach (WeChatThread item in this)
                    item.Dispose();
            }
            catch (Exception ex)
            {
				System.Diagnostics.Trace.WriteLine(ex.Message);
            }
        }
	}

	internal class WeChatThread : ZALRELIN.AppData.Device.Base.BaseWeChatMessageThreadItem<ZALRELIN.AppData.Device.Base.BaseWeChatChatRecord>, IWeChatThread
	{
		/// <summary>
		/// Every constructor must create the message list and hook its ItemChanged event, so that
		/// message edits mark this thread modified.
		/// </summary>
		internal WeChatThread(WeChatManager owner)
		{
			this.owner = owner;
			items = new WeChatMsgItemList(this);
			items.ItemChanged += new DataItemChangeEventHandler(OnMsgItemChanged);
		}

		/// <summary>
		/// Builds the thread around an existing record passed on to the base class instead of a
		/// fresh one.
		/// </summary>
		internal WeChatThread(WeChatManager owner, ZALRELIN.AppData.Device.Base.BaseWeChatChatRecord record)
			: base(record)
		{
			this.owner = owner;
			items = new WeChatMsgItemList(this);
			items.ItemChanged += new DataItemChangeEventHandler(OnMsgItemChanged);
		}

		//本地修改类型相关方法
		public void UpdateLocalId(int id)
		{
			
			// Only raises the maximum, e.g. with maxlocalid 5, UpdateLocalId(3) keeps 5 and
			// UpdateLocalId(9) sets 9.
			if (id > this.maxlocalid)
			{
				this.maxlocalid = id;
			}
		}

		public int IncLocalId()
		{
			// Pre-increment: with maxlocalid 9 this returns 10 and stores 10, so ids from here do
			// not repeat those already seen.
			return ++this.maxlocalid;
		}
		
		private WeChatManager owner;
		public WeChatManager Owner
		{
			get { return owner; }
		}

		/// <summary>
		/// Copies only the header fields; messages are not copied, and a source that is not an
		/// IWeChatThread leaves this thread as it was.
		/// </summary>
		public void Assign(object source)
		{
            IWeChatThread item = source as IWeChatThread;
			if (item != null)
			{
				ChatId = item.ChatId;
				StrRes = item.StrRes;
				ByteRes = item.ByteRes;
				Time = item.Time;
			}
		}


		private void OnMsgItemChanged(object sender, DataItemChangeEventArgs e)
		{
			switch (e.Action)
			{
				case DataItemAction.Add:
				case DataItemAction.Change:
				case DataItemAction.Delete:
					// Only an Unchanged thread is moved to modified, so a thread already in
					// another state keeps that state.
					if (this.ItemState == DataItemState.Unchanged)
						SetModified();
					break;
				default:
					break;
			}
		}

		public IAsyncTask Load(SyncCompletedHandler completed, object userState)
		{
			var task = new AsyncTask(completed, userState);
			task.Start();
			return task;
		}

		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
		{
			return GetSaveTask(completed, userState);
		}

		internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
		{
			//not implemented
			return null;
		}

		private WeChatMsgItemList items;
		public WeChatMsgItemList WeChatMsgItems
		{
			get { return items; }
		}
		IWeChatMsgItemList IWeChatThread.WeChatMsgItems
		{
			get { return items; }
		}

		/// <summary>
		/// Set once by WeChatThreadList.Add and used only to break ties in sorting.
		/// </summary>
		internal int autoid = 0;

		/// <summary>
		/// Raised by UpdateLocalId and advanced by IncLocalId, which WeChatMsgItemList.Add calls
		/// for each message it creates.
		/// </summary>
		internal int maxlocalid = 0;//每个会话中当前的最大本地ID

		public void Dispose()
		{
            try
            {
                // The messages are disposed before the list is cleared and dropped, so message
                // records and attachments are released first.
                if (items != null)
                {
                    items.Dispose();
                    items.Clear();
                    items = null;
                }
                // The record's fields are nulled one by one before the record itself is dropped;
                // its message list is emptied as well, not just unlinked.
                if (this.Record != null)
                {
                    this.Record.byres = null;
                    this.Record.chatid = null;
                    this.Record.chatidInfo = null;
                    if (this.Record.msglist != null)
                    {
                        this.Record.msglist.Clear();
                        this.Record.msglist = null;
                    }
                    this.Record.strres = null;
                    this.Record = null;
                }
            }
            catch (Exception ex)
            {
				System.Diagnostics.Trace.WriteLine(ex.Message);
			}
        }
	}

	internal class WeChatMsgItemList : DataItemList<WeChatMsgItem, IWeChatMsgItem>, IWeChatMsgItemList
	{
		WeChatManager wechatManager;

		WeChatThread owner;

		/// <summary>
		/// Bound to a single conversation; owner and wechatManager both come from the thread, and
		/// LoadAllMsg reports false.
		/// </summary>
		internal WeChatMsgItemList(WeChatThread thread)
		{
			owner = thread;
			wechatManager = thread.Owner;
			isLoadAll = false;
		}

		/// <summary>
		/// Bound to the manager with no owning thread, so Owner stays null and LoadAllMsg reports
		/// true.
		/// </summary>
		internal WeChatMsgItemList(WeChatManager wechatManager)
		{
			this.wechatManager = wechatManager;
			isLoadAll = true;
		}


		private SyncState syncState = SyncState.None;
		public SyncState SyncState
		{
			get { return syncState; }
			internal set
			{
				syncState = value;
			}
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
		/// Linear scan by server id that returns the first match, or null when none matches.
		/// </summary>
		public WeChatMsgItem Find(long serverid)
		{
			foreach (WeChatMsgItem item in this)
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

		internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCallback, object userState)
		{
			return null;
		}

		//按照Time排序
		private int TimeComparer(WeChatMsgItem a, WeChatMsgItem b)
		{
			int timeCmp = a.MsgTime.CompareTo(b.MsgTime);
			if (timeCmp == 0)
				timeCmp = a.autoid.CompareTo(b.autoid);
			return timeCmp;
		}

		private int autoId = 0;

		public WeChatMsgItem Add(string chatid, int tableid, int localid, long serverid, DateTime modifytime, string msg, int status, int type, int des , string sender)
		{
			// The local id comes from the owning thread's IncLocalId, so each new message gets the
			// next number after the highest id that thread has recorded.
			WeChatMsgItem item = new WeChatMsgItem(owner, chatid, tableid, owner.IncLocalId(), serverid, modifytime, msg, status, type, des , sender);
			// Numbers start at 1 within each message list, independent of the thread list's
			// counter.
			item.autoid = ++autoId;//for stable sorting
			Add(item);

			return item;
		}

		IWeChatMsgItem IWeChatMsgItemList.Add(string chatid, int tableid, int localid, long serverid, DateTime modifytime, string msg, int status, int type, int des , string sender)
		{
			return Add(chatid, tableid, localid, serverid, modifytime, msg, status, type, des , sender);
		}

		public WeChatThread Owner
		{
			get { return owner; }
		}

		private bool isLoadAll;

		public bool LoadAllMsg
		{
			get
			{
				return isLoadAll;
			}
		}

		public void Dispose()
		{
            try
            {
				// An exception is logged and ends the loop, so the remaining messages are not
				// disposed.
				foreach (WeChatMsgItem item in this)
					item.Dispose();
			}
            catch (Exception ex)
            {
				System.Diagnostics.Trace.WriteLine(ex.Message);
			}
		}
	}

	internal class WeChatMsgItem : DataItem<ZALRELIN.AppData.Device.Base.BaseWeChatMsgRecord>, IWeChatMsgItem, IMobileItemSync
	{
		internal WeChatMsgItem(WeChatThread thread)
		{
			attachments = new WeChatAttachmentList(this);
			this.thread = thread;
		}

		/// <summary>
		/// Builds the item around an existing record passed to the base class; attachments start
		/// out empty either way.
		/// </summary>
		internal WeChatMsgItem(WeChatThread thread, ZALRELIN.AppData.Device.Base.BaseWeChatMsgRecord rec)
			: base(rec)
		{
			this.thread = thread;
			attachments = new WeChatAttachmentList(this);
		}

		/// <summary>
		/// Chains to the thread-only constructor, so the attachment list and thread link exist
		/// before any field is written into the record.
		/// </summary>
		internal WeChatMsgItem(WeChatThread thread, string chatid, int tableid, int localid, long serverid, DateTime modifytime, string msg, int status, int type, int des , string sender)
			: this(thread)
		{
			ChatId = chatid;
			TableId = tableid;
			LocalId = localid;
			ServerId = serverid;
			MsgTime = modifytime;
			Msg = msg;
			Status = status;
			Type = type;
			Des = des;
            Sender = sender;
        }

		private WeChatThread thread;
		public WeChatThread Thread
		{
			get { return thread; }
		}

		/// <summary>
		/// Msg and Type are not copied, so a message keeps its own text and type after Assign; a
		/// source that is not an IWeChatMsgItem changes nothing.
		/// </summary>
		public void Assign(object source)
		{
			IWeChatMsgItem item = source as IWeChatMsgItem;
			if (item != null)
			{
				ChatId = item.ChatId;
				TableId = item.TableId;
				LocalId = item.LocalId;
				ServerId = item.ServerId;
				MsgTime = item.MsgTime;
				Status = item.Status;
				Des = item.Des;
				Sender = item.Sender;
            }
		}

		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
		{
			return GetSaveTask(completed, userState);
		}

		internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
		{
			//not implemented
			return null;
		}

		/// <summary>
		/// Set by WeChatMsgItemList.Add and used only to break ties in ordering.
		/// </summary>
		internal int autoid = 0;

		/// <summary>
		/// These properties read and write the shared record directly, so they need Record to be
		/// set and must not be used after Dispose.
		/// </summary>
		public string ChatId
		{
			get { return Record.chatid; }
			set { Record.chatid = value; }
		}

		public int TableId
		{
			get { return Record.tableid; }
			set { Record.tableid = value; }
		}

		public int LocalId
		{
			get { return Record.localid; }
			set { Record.localid = value; }
		}

		public long ServerId
		{
			get { return Record.serverid; }
			set { Record.serverid = value; }
		}

		public DateTime MsgTime
		{
			get { return Record.modifytime; }
			set { Record.modifytime = value; }
		}

		public string Msg
		{
			get { return Record.msg; }
            set { Record.msg = value; }
		}

		public int Status
		{
			get { return Record.status; }
			set { Record.status = value; }
		}

		public int Type
		{
			get { return Record.type; }
			set { Record.type = value; }
		}

		public int Des
		{
			get { return Record.des; }
            set { Record.des = value; }
		}

		/// <summary>
		/// Read only here; the deleted flag is set on the record by code that fills it.
		/// </summary>
		public bool IsDeleted
		{
			get { return Record.isdeleted; }
		}

		/// <summary>
		/// The attachment kind is kept on the record as msgType; WeChatAttachment.IsFile reads it
		/// through this property.
		/// </summary>
		public WeChatAttachmentType AttachmentType
		{
			get { return Record.msgType; }
		}

		public string Sender
		{
			get { return Record.sender; }
			set { Record.sender = value; }
		}

		public string SenderName
		{
			get { return Record.sendername; }
			set { Record.sendername = value; }
		}

		public string[] SenderHeadImage
		{
			get { return Record.sendheadimages; }
			set { Record.sendheadimages = value; }
		}

        private WeChatAttachmentList attachments;

		IWeChatAttachmentList IWeChatMsgItem.WeChatAttachments
		{
			get { return attachments; }
		}

		public WeChatAttachmentList WeChatAttachments
		{
			get { return attachments; }
		}

		public void Dispose()
		{
            try
            {
                // Attachments are disposed before the record is released, since each attachment
                // reads this message's fields.
                if (attachments != null)
                {
                    attachments.Dispose();
                    attachments.Clear();
                    attachments = null;
                }
                if (this.Record != null)
                {
                    this.Record.msg = null;
                    this.Record.sender = null;
                    this.Record.sendername = null;
                    this.Record.sendheadimages = null;
                    this.Record.attachmentRecord = null;
                    this.Record.chatid = null;
                    this.Record = null;
                }
            }
            catch  
            {
					
			}
        }

		/// <summary>
		/// Holds a DataRecord set from outside; nothing in this class reads it.
		/// </summary>
		private DataRecord rawData;
		public DataRecord Rawdata
		{
			get { return rawData; }
			set { rawData = value; }
		}
	}

	internal class WeChatContactItemList : DataItemList<WeChatContactItem, IWeChatContactItem>, IWeChatContactItemList
	{
		WeChatManager wechatManager;

		/// <summary>
		/// Contacts always belong to the manager, so LoadAllMsg is true for every instance.
		/// </summary>
		internal WeChatContactItemList(WeChatManager manager)
		{
			wechatManager = manager;
			isLoadAll = true;
		}


		private SyncState syncState = SyncState.None;
		public SyncState SyncState
		{
			get { return syncState; }
			internal set
			{
				syncState = value;
			}
		}

		/// <summary>
		/// Unlike the thread list, this checks no loaded state and always starts a new load task.
		/// </summary>
		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			AsyncTask task = new ZALRELIN.AppData.IOS.WeChat.LoadWeChatContactListTask(this, false, callback, userState);
			task.Start();
			return task;
		}

		IWeChatContactItem IWeChatContactItemList.Find(string userName)
		{
			return Find(userName);
		}

		/// <summary>
		/// Linear scan by user name, ignoring case; the first match wins and null is returned when
		/// none matches.
		/// </summary>
		public WeChatContactItem Find(string userName)
		{
			foreach (WeChatContactItem item in this)
			{
				if (item.UserName.Equals(userName, StringComparison.InvariantCultureIgnoreCase))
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

		internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCallback, object userState)
		{
			return null;
		}

		/// <summary>
		/// The new contact is linked to this list's manager and appended; no duplicate check is
		/// made.
		/// </summary>
		public WeChatContactItem Add(string wechatid, string userName, int type, int flag, string encodename, byte[] contactlocal, byte[] contactother, byte[] contactremark, byte[] headimage, byte[] profile, byte[] social, byte[] chatroom, byte[] brand)
		{
			WeChatContactItem item = new WeChatContactItem(wechatManager, wechatid, userName, type, flag, encodename, contactlocal, contactother, contactremark, headimage, profile, social, chatroom, brand);
			Add(item);
			return item;
		}

		IWeChatContactItem IWeChatContactItemList.Add(string wechatid, string userName, int type, int flag, string encodename, byte[] contactlocal, byte[] contactother, byte[] contactremark, byte[] headimage, byte[] profile, byte[] social, byte[] chatroom, byte[] brand)
		{
			return Add(wechatid, userName, type, flag, encodename, contactlocal, contactother, contactremark, headimage, profile, social, chatroom, brand);
		}

		public WeChatManager Owner
		{
			get { return wechatManager; }
		}

		private bool isLoadAll;

		public bool LoadAllMsg
		{
			get
			{
				return isLoadAll;
			}
		}

		public void Dispose()
		{
			try
			{
				foreach (WeChatContactItem item in this)
					item.Dispose();
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.Message);
			}

		}


	}

	internal class WeChatContactItem : DataItem<ZALRELIN.AppData.Device.Base.BaseWeChatContactRecord>, IWeChatContactItem
	{
		/// <summary>
		/// Only the manager is stored; the record comes from the base class default.
		/// </summary>
		internal WeChatContactItem(WeChatManager manager)
		{
			this.wechatManager = manager;
		}

		internal WeChatContactItem(WeChatManager manager, ZALRELIN.AppData.Device.Base.BaseWeChatContactRecord rec)
			: base(rec)
		{
		}

		/// <summary>
		/// Chains to the manager-only constructor, then writes each value into the record through
		/// the matching property.
		/// </summary>
		internal WeChatContactItem(WeChatManager manager, string wechatid, string userName, int type, int flag, string encodename, byte[] contactlocal, byte[] contactother, byte[] contactremark, byte[] headimage, byte[] profile, byte[] social, byte[] chatroom, byte[] brand)
			: this(manager)
		{
			this.WeChatId = wechatid;
			this.UserName = userName;
			this.Type = type;
			this.CertificationFlag = flag;
			this.EncodeUserName = encodename;
			this.DBContactLocal = contactlocal;
			this.DBContactOther = contactother;
			this.DBContactRemark = contactremark;
			this.DBContactHeadImage = headimage;
			this.DBContactProfile = profile;
			this.DBContactSocial = social;
			this.DBContactChatRoom = chatroom;
			this.DBContactBrand = brand;
		}

		private WeChatManager wechatManager;

		/// <summary>
		/// Copies the identifying fields and every raw data blob; a source that is not an
		/// IWeChatContactItem changes nothing.
		/// </summary>
		public void Assign(object source)
		{
			IWeChatContactItem item = source as IWeChatContactItem;
			if (item != null)
			{
				this.WeChatId = item.WeChatId;
				this.UserName = item.UserName;
				this.Type = item.Type;
				this.CertificationFlag = item.CertificationFlag;
				this.EncodeUserName = item.EncodeUserName;
				this.DBContactLocal = item.DBContactLocal;
				this.DBContactOther = item.DBContactOther;
				this.DBContactRemark = item.DBContactRemark;
				this.DBContactHeadImage = item.DBContactHeadImage;
				this.DBContactProfile = item.DBContactProfile;
				this.DBContactSocial = item.DBContactSocial;
				this.DBContactChatRoom = item.DBContactChatRoom;
				this.DBContactBrand = item.DBContactBrand;
			}
		}

		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
		{
			return GetSaveTask(completed, userState);
		}

		internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
		{
			return null;
		}
		/// <summary>
		/// Plain auto-property; it is not stored in the record.
		/// </summary>
		public int Id { get; set; }

		public string WeChatAccount
		{
			get { return Record.name; }
		}

		public string Alias
		{
			get { return Record.alias; }
		}

		public string Description
		{
			get { return Record.description; }
		}

		/// <summary>
		/// Distinct from Type below: this lowercase property reads Record.type as a contact type,
		/// while Type reads and writes Record.leveltype as an int.
		/// </summary>
		public WechatContactType type
		{
			get { return Record.type; }
		}

		public string[] ContactHeadImage
		{
			get { return Record.wechatheadimages; }
		}

		public string WeChatId
		{
			get { return Record.wechatid; }
			set { Record.wechatid = value; }
		}

		public string UserName
		{
			get { return Record.username; }
			set { Record.username = value; }
		}

		public int Type
		{
			get { return Record.leveltype; }
			set { Record.leveltype = value; }
		}

		/// <summary>
		/// The flag passed to the constructor and to Add is stored here, in Record.flag.
		/// </summary>
		public int CertificationFlag
		{
			get { return Record.flag; }
			set { Record.flag = value; }
		}

		public string EncodeUserName
		{
			get { return Record.encodename; }
			set { Record.encodename = value; }
		}

		/// <summary>
		/// The DBContact properties hand back the stored byte arrays themselves, so changes to an
		/// array made by a caller show up in the record.
		/// </summary>
		public byte[] DBContactLocal
		{
			get { return Record.localcontact; }
			set { Record.localcontact = value; }
		}

		public byte[] DBContactOther
		{
			get { return Record.othercontact; }
			set { Record.othercontact = value; }
		}

		public byte[] DBContactRemark
		{
			get { return Record.remarkcontact; }
			set { Record.remarkcontact = value; }
		}

		public byte[] DBContactHeadImage
		{
			get { return Record.byheadimage; }
			set { Record.byheadimage = value; }
		}

		public byte[] DBContactProfile
		{
			get { return Record.profile; }
			set { Record.profile = value; }
		}

		public byte[] DBContactSocial
		{
			get { return Record.social; }
			set { Record.social = value; }
		}

		public byte[] DBContactChatRoom
		{
			get { return Record.chatroom; }
			set { Record.chatroom = value; }
		}

		public byte[] DBContactBrand
		{
			get { return Record.brand; }
			set { Record.brand = value; }
		}

		public bool IsDeleted
		{
			get { return Record.isdeleted; }
		}

		public void Dispose()
		{
            try
            {
                // Each string and blob on the record is nulled before the record is dropped; any
                // exception is silently ignored.
                if (this.Record != null)
                {
                    this.Record.alias = null;
                    this.Record.brand = null;
                    this.Record.byheadimage = null;
                    this.Record.chatroom = null;
                    this.Record.description = null;
                    this.Record.encodename = null;
                    this.Record.localcontact = null;
                    this.Record.name = null;
                    this.Record.othercontact = null;
                    this.Record.profile = null;
                    this.Record.remarkcontact = null;
                    this.Record.social = null;
                    this.Record.username = null;
                    this.Record.wechatheadimages = null;
                    this.Record.wechatid = null;
                    this.Record = null;
                }
            }
            catch 
            {
				
			}
		}

	}

	//微信数据附件类
	internal class WeChatAttachment : DataItem<ZALRELIN.AppData.Device.Base.BaseWeChatAttachmentRecord>, IWeChatAttachment
	{
		public WeChatAttachment(WeChatMsgItem msgItem)
		{
			this.msgItem = msgItem;
		}

		/// <summary>
		/// The message must belong to a thread, since the account directory is reached through
		/// msgItem.Thread.Owner.
		/// </summary>
		public WeChatAttachment(WeChatMsgItem msgItem, string filePath, string thumbpath, WeChatAttachmentType msgType)
			: this(msgItem)
		{
			this.AccDir = msgItem.Thread.Owner.AccountDir;
			// The record is built from the account directory, chat id and local id of the message
			// together with the given attachment type and paths.
			Record.From(AccDir, msgItem.ChatId, msgItem.LocalId, msgType, filePath, thumbpath);
		}

		public WeChatAttachment(WeChatMsgItem msgItem, ZALRELIN.AppData.Device.Base.BaseWeChatAttachmentRecord newRecord)
			: base(newRecord)
		{
			this.msgItem = msgItem;
		}

		private string AccDir;

		/// <summary>
		/// Copies only the local file and thumbnail paths from the source.
		/// </summary>
		public void Assign(object src)
		{
			IWeChatAttachment item = src as IWeChatAttachment;
			if (item != null)
			{
				Record.localpath = item.Path;
				Record.localthumb = item.Thumbpath;
			}
		}

		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
		{
			return GetSaveTask(completed, userState);
		}

		internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
		{
			//not implemented
			return null;
		}

		private WeChatMsgItem msgItem;
		public WeChatMsgItem MsgItem
		{
			get { return msgItem; }
		}

		public string Thumbpath
		{
			get { return Record.localthumb; }
			set { Record.localthumb = value; }
		}

		/// <summary>
		/// Gives 0 when the path is empty, when no file exists there, or when reading it throws, so
		/// callers cannot tell a missing file from an empty one.
		/// </summary>
		public long LocalFileSize
		{
			get
			{
				try
				{
					if (!string.IsNullOrEmpty(LocalPath))
					{
						FileInfo fi = new FileInfo(LocalPath);
						if (fi.Exists)
							return fi.Length;
					}
					return 0;
				}
				catch (Exception)
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// LocalPath and Path read and write the same field, Record.localpath; setting one changes
		/// the other.
		/// </summary>
		public string LocalPath
		{
			get { return Record.localpath; }
			set { Record.localpath = value; }
		}

		public string PreviewPath
		{
			get { return Record.devthumbpath; }
		}

		/// <summary>
		/// Same field as Thumbpath, Record.localthumb, exposed as read-only.
		/// </summary>
		public string LocalPreviewPath
		{
			get { return Record.localthumb; }
		}

		/// <summary>
		/// Always empty, and setting it throws NotSupportedException.
		/// </summary>
		public string UID
		{
			get { return string.Empty; }
			set { throw new NotSupportedException(); }
		}

		public string Guid
		{
			get { return string.Empty; }
		}

		public string MimeType
		{
			get { return Record.mimeType; }
		}

		public int Id
		{
			get { return Record.id; }
			set { Record.id = value; }
		}
		/// <summary>
		/// Returns the same record id as Id, boxed as an object.
		/// </summary>
		object IObjectIdKeyDataItem.Id
		{
			get { return Record.id; }
		}

		public string Extension
		{
			get { return Record.extension; }
			set { Record.extension = value; }
		}

		public string FileName
		{
			get { return Record.fileName; }
			set { Record.fileName = value; }
		}

		public string Path
		{
			get { return Record.localpath; }
			set { Record.localpath = value; }
		}

		public StoreMedium StoreMedium
		{
			get { return AppData.Device.StoreMedium.Memory; }
		}

		public MediaAttributes Attributes
		{
			get { return MediaAttributes.None; }
		}

		/// <summary>
		/// Always empty, and setting it throws NotSupportedException.
		/// </summary>
		public string Title
		{
			get { return string.Empty; }
			set { throw new NotSupportedException(); }
		}

		public MediaType MediaType
		{
			get { return Record.mediaType; }
		}

		/// <summary>
		/// Decided by the owning message's attachment type, not by this attachment's own record.
		/// </summary>
		public bool IsFile
		{
			get { return msgItem.AttachmentType == WeChatAttachmentType.File; }
		}

		/// <summary>
		/// Measured from the local copy on disk each time it is read.
		/// </summary>
		public long Size
		{
			get { return LocalFileSize; }
		}

		/// <summary>
		/// Added and modified times both come from the owning message's time.
		/// </summary>
		public DateTime AddedTime
		{
			get { return msgItem.MsgTime; }
		}

		public DateTime ModifiedTime
		{
			get { return msgItem.MsgTime; }
		}

		public bool IsDeleted
		{
			get { return Record.isdeleted; }
		}

		public void Dispose()
		{
            try
            {
                // Each path and name field is cleared before the record is dropped; any exception
                // is silently ignored.
                if (this.Record != null)
                {
                    this.Record.devfilepath = null;
                    this.Record.devthumbpath = null;
                    this.Record.extension = null;
                    this.Record.fileName = null;
                    this.Record.localpath = null;
                    this.Record.localthumb = null;
                    this.Record.mimeType = null;
                    this.Record = null;
                }
            }
            catch 
            {
				
			}
        }
    }
}
