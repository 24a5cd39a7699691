/*
 * Recovers deleted chats from the backup and merges them into an existing thread list. OnWork runs
 * a LoadWeChatDBTask and has ScanDeletedData build a database of deleted messages from the
 * full-text message database. LoadDeletedChat then reads that database. Each recovered chat either
 * becomes a new thread, with names filled from the contacts, or has its messages inserted into the
 * matching thread in time order. Contacts are loaded first because the alias lookups depend on
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ZALRELIN.AppData.Device;
using ZALRELIN.AppData.Device.Base;
using ZALRELIN.AppData.Device.IOS;
using System.Data.SQLite;
using ZALRELIN.AppData.Common;

namespace ZALRELIN.AppData.IOS.WeChat
{
    internal sealed class LoadWeChatDeleteListTask : AsyncTask
    {
        private WeChatThreadList owner;
        private string deletedmsgpath;
        private bool forceReload;

        public LoadWeChatDeleteListTask(WeChatThreadList owner, bool forceReload
            , SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            // OnWork does not change SyncState again; when this task is run from
            // LoadWeChatThreadListTask, that task sets the final state after this one finishes.
            this.owner.SyncState = SyncState.Loading;
            this.forceReload = forceReload;

        }

        protected override bool OnWork(object workuserstate)
        {
            LoadWeChatDBTask loadDBTask = new LoadWeChatDBTask(owner.Owner, forceReload, this.owner.Owner.AccountDir, null, null);
            if (ExecuteTask(loadDBTask)&&(!IsCancelled))
            {
                deletedmsgpath = ScanDeletedData.CreateWeChatMsgDeletedDB(loadDBTask.WeChatFtsMessagePath);
                LoadDeletedChat();
            }
            // The result is true whether or not anything was recovered, so a failure here shows
            // only in the log.
            return true;
        }

        private void LoadDeletedChat()
        {
            // Without a deleted-message database nothing is merged and the list is left as it was.
            if (string.IsNullOrEmpty(deletedmsgpath) || !File.Exists(deletedmsgpath))
            {
                Loger.WriteLine("Deleted msgdb path is null", LogerLevel.Error);
                return;
            }

            // Contacts not yet Loaded are requested through LoadContactsTask and waited on, so
            // GetContactAlias can find aliases; a null Contacts skips this step.
            if ((this.owner.Owner.Contacts != null) && (this.owner.Owner.Contacts.SyncState != SyncState.Loaded))
            {
                var task = this.owner.Owner.LoadContactsTask(null, null);
                task.WaitDone();
            }

            try
            {
                using (IWeChatDeletedDB iWechatDeletedDB = WeChatUtils.GetWeChatDeletedDB(deletedmsgpath))
                {
                    if (iWechatDeletedDB.Exists)
                    {
                        int total = iWechatDeletedDB.GetWeChatMsgTotalCount();
                        StatItem deletedStatItem = this.owner.StatItem;
                        // The total from the deleted database is added to the stat count.
                        deletedStatItem.Count += total;
                        deletedStatItem.IsDirtied = false;

                        IList<BaseWeChatChatRecord> records = iWechatDeletedDB.GetItems();
                        foreach (BaseWeChatChatRecord record in records)
                        {
                            if (IsCancelled) { break; }
                            WeChatThread thread = new WeChatThread(this.owner.Owner, record);
                            this.AddDeletedThread(thread, record.msglist);
                        }
                    }
                }
            }
            catch (Exception ex) { Loger.WriteLine("Load deleted wechat failed: " + ex, LogerLevel.Error); }
        }

        private void AddDeletedThread(WeChatThread newThread, List<BaseWeChatMsgRecord> msglist)
        {
            try
            {
                WeChatThread thread = (WeChatThread)this.FindThread(newThread.ChatId);

                if (thread == null)
                {
                    // A chat with no id gets one built from Unknown and its Time, so it can still
                    // be listed.
                    if (string.IsNullOrEmpty(newThread.ChatId)) { newThread.ChatId = "Unknown" + newThread.Time; }

                    if (string.IsNullOrEmpty(newThread.ChatName))
                    {
                        newThread.ChatName = GetContactAlias(newThread.ChatId, false);

                        if (string.IsNullOrEmpty(newThread.ChatName))
                        {
                            newThread.ChatName = newThread.ChatId;
                        }
                    }

                    foreach (BaseWeChatMsgRecord record in msglist)
                    {
                        if (IsCancelled) { break; }

                        WeChatMsgItem msgItem = new WeChatMsgItem(newThread, record);
                        if (string.IsNullOrEmpty(msgItem.Sender))
                        {
                            // In a Normal thread, a message with no sender gets the chat's id as
                            // its sender; in other thread types the sender becomes UnKnown.
                            if (newThread.ThreadType == WeChatThreadType.Normal)
                            {
                                msgItem.Sender = newThread.ChatId;
                            }
                            else { msgItem.Sender = "UnKnown"; }
                        }
                        if (string.IsNullOrEmpty(msgItem.SenderName))
                        {
                            msgItem.SenderName = GetContactAlias(msgItem.Sender, true);
                            if (string.IsNullOrEmpty(msgItem.SenderName))
                            {
                                msgItem.SenderName = msgItem.Sender;
                            }
                        }

                        newThread.WeChatMsgItems.ListAdd(msgItem);
                        msgItem.AcceptChanges();
                    }


                    // The new thread is added only after all its messages, and its message list is
                    // marked Loaded after that.
                    this.owner.ListAdd(newThread);
                    newThread.AcceptChanges();
                    newThread.WeChatMsgItems.SyncState = SyncState.Loaded;

                }
                else
                {
                    // A matched thread is flagged IsDeleted and keeps its own name and messages,
                    // and the recovered messages are inserted among them.
                    thread.IsDeleted = true;
                    foreach (BaseWeChatMsgRecord record in msglist)
                    {
                        if (IsCancelled) { break; }

                        // The position is that of the first existing message newer than the
                        // record. If no message is newer, it is Count, the end of the list.
                        int index = thread.WeChatMsgItems.Count;
                        // Example: with existing times 10, 20, 30, a record at 25 gets index 2 and
                        // a record at 40 keeps index 3 and is appended. A record at 20 goes after
                        // the existing 20, because only a strictly newer time stops the scan.
                        for (int i = 0; i < thread.WeChatMsgItems.Count; i++)
                        {
                            if (record.modifytime < thread.WeChatMsgItems[i].MsgTime)
                            {
                                index = i;
                                break;
                            }
                        }

                        WeChatMsgItem item = new WeChatMsgItem(thread, record);
                        // Messages merged into an existing thread keep their sender, named from the
                        // contacts.
                        item.SenderName = GetContactAlias(item.Sender, true);

                        thread.WeChatMsgItems.Insert(index, item);
                    }
                    // AcceptChanges is called once on the thread after all inserts, including when
                    // cancellation stops the loop early.
                    thread.AcceptChanges();
                }
            }
            catch (Exception ex) { Loger.WriteLine("AddDeletedThread failed: " + ex.Message, LogerLevel.Error); }
        }

        /// <summary>
        /// 通过会话Id查找会话
        /// </summary>
        private IWeChatThread FindThread(string chatid)
        {
            try
            {
                if ((!string.IsNullOrEmpty(chatid)) && (this.owner != null))
                {
                    foreach (IWeChatThread t in this.owner)
                    {
                        // A thread whose ChatId is null throws here; the catch logs it and the
                        // search returns null.
                        if (t.ChatId.Equals(chatid, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return t;
                        }
                    }
                }
            }
            catch (Exception ex) { Loger.WriteLine("FindThread failed: " + ex.Message, LogerLevel.Error); }

            return null;
        }

        /// <summary>
        /// 通过用户名或备注名得到聊天名称
        /// </summary>
        private string GetContactAlias(string username, bool ismsg)
        {
            if ((this.owner.Owner.Contacts != null) && (!string.IsNullOrEmpty(username)))
            {
                if (ismsg)
                {
                    // For message senders, an id ending in @chatroom is never looked up, so the
                    // caller falls back to the raw id.
                    if (username.EndsWith("@chatroom")) { return string.Empty; }
                }

                WeChatContactItem contact = this.owner.Owner.Contacts.Find(username);
                if (contact != null) 
                {
                    // Only the contact's Alias is returned; a contact with an empty alias leads to
                    // the same fallback as no contact at all.
                    return contact.Alias;
                }
            }
            return string.Empty;
        }
    }
}
