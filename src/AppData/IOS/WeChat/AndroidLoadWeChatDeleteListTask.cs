/*
 * Merges chats recovered from an Android WeChat deleted-message database into a thread list that
 * may already hold the normal chats. Each recovered chat becomes a thread. If a thread with the
 * same chat id is already in the list, the recovered messages are inserted into it in time order;
 * otherwise the new thread is added whole. Room and sender names come from the owner's contact
 * list, and the account's head image fills messages without a sender, so contacts and account are
 * expected to be loaded before this task runs.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

using ZALRELIN.AppData.Common;
using ZALRELIN.AppData.Device;
using ZALRELIN.AppData.Device.Base;
using ZALRELIN.AppData.Device.IOS;

namespace ZALRELIN.AppData.IOS.WeChat
{
    sealed class AndroidLoadWeChatDeleteListTask : AsyncTask
    {
        #region Variables
        /// <summary>
        /// The list that receives recovered threads. It is also searched for existing threads to
        /// merge into.
        /// </summary>
        private Device.IOS.AndroidWeChatThreadList owner;
        private string deletedmsgpath;
        private bool forceReload;
        #endregion
        #region Constructors
        /// <summary>
        /// Unlike the contact task, this sets the state to Loading unconditionally, and OnWork
        /// never sets it afterwards.
        /// </summary>
        public AndroidLoadWeChatDeleteListTask(AndroidWeChatThreadList owner, string deletedmsgpath, bool forceReload, SyncCompletedHandler completed, object userState) : base(completed, userState)
        {
            this.owner = owner;
            this.deletedmsgpath = deletedmsgpath;
            this.owner.SyncState = SyncState.Loading;
            this.forceReload = forceReload;
        }
        #endregion

        #region Methods
        protected override bool OnWork(object workuserstate)
        {
            if (!this.IsCancelled)
            {
                LoadDeletedChat();
            }
           // Always reports success; failures are logged inside LoadDeletedChat.
           return true;
        }

        private void LoadDeletedChat()
        {
            // Nothing is merged when the path is empty or the file is missing.
            if (string.IsNullOrEmpty(this.deletedmsgpath) || !System.IO.File.Exists(this.deletedmsgpath))
            {
                Loger.WriteLine("Deleted msgdb path is null", LogerLevel.Error);
                return;
            }

            try
            {
                // Needs the account id, so the account must already be loaded; a null Account
                // throws and is logged below.
                using (IWeChatMessage weChatMessage = WeChatUtils.GetAndroidDeleteWechatDB(owner.Owner.Account.Id, deletedmsgpath))
                {
                    if (weChatMessage.Exists)
                    {
                        int totalCount = weChatMessage.GetWeChatMsgTotalCount();
                        // Load State
                        Device.StatItem statItem = this.owner.StatItem;
                        // Adds to the count set by the normal load rather than replacing it, so
                        // the total covers both passes.
                        statItem.Count += totalCount;
                        statItem.IsDirtied = false;
                        IList<BaseWeChatChatRecord> chatlist = weChatMessage.GetItems();
                        // Load items
                        foreach (BaseWeChatChatRecord chat in chatlist)
                        {
                            if (IsCancelled)
                                break;

                            AndroidWeChatThread newThread = new AndroidWeChatThread(owner.Owner, chat);
                            // Room threads are named from the contact entry for the chat id. A
                            // missing contact leaves the name as the constructor set it.
                            if (newThread.ThreadType == WeChatThreadType.Room)
                            {
                                AndroidWeChatContactItem contact = this.owner.Owner.Contacts.Find(chat.chatid);
                                if (contact != null)
                                    newThread.ChatName = contact.Alias;
                            }
                            AddDeletedThread(newThread, chat.msglist);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("Load deleted wechat failed: " + ex, LogerLevel.Error);
            }
        }

        /// <summary>
        /// If FindThread matches the chat id, the messages are merged into that thread. Otherwise
        /// the new thread, with all its messages, is appended to the list.
        /// </summary>
        private void AddDeletedThread(AndroidWeChatThread newThread, List<BaseWeChatMsgRecord> msglist)
        {
            try
            {
                // Threads added earlier in this same run are also searched, so two recovered
                // records with one chat id end up in a single thread.
                AndroidWeChatThread thread = (AndroidWeChatThread)FindThread(newThread.ChatId);
                if (thread == null)
                {
                    foreach (BaseWeChatMsgRecord chatmsg in msglist)
                    {
                        if (IsCancelled)
                            break;
                        if (!string.IsNullOrEmpty(chatmsg.sender))
                        {
                            AndroidWeChatContactItem contactitem = this.owner.Owner.Contacts.Find(chatmsg.sender);
                            if (contactitem != null)
                            {
                                chatmsg.sendername = contactitem.Alias;
                            }
                            if (newThread.ThreadType == WeChatThreadType.Normal)
                            {
                                // For one-to-one chats, each message with a sender overwrites the
                                // thread name, so after the loop it holds the last such message's
                                // sender name.
                                newThread.ChatName = chatmsg.sendername;
                            }
                        }
                        else if (this.owner.Owner.Account != null && !string.IsNullOrEmpty(this.owner.Owner.Account.HeadImage))
                        {
                            // Messages without a sender get the account's head image, when one is
                            // known.
                            chatmsg.sendheadimages = new string[] { this.owner.Owner.Account.HeadImage };
                        }
                        AndroidWeChatMsgItem msgitem = new AndroidWeChatMsgItem(newThread, chatmsg);
                        newThread.IsDeleted = true;
                        newThread.WeChatMsgItems.ListAdd(msgitem);
                        msgitem.AcceptChanges();
                    }
                    // The thread joins the list only after all its messages are added, and its
                    // message list is then marked Loaded.
                    owner.ListAdd(newThread);
                    newThread.AcceptChanges();
                    newThread.WeChatMsgItems.SyncState = SyncState.Loaded;
                }
                else
                {
                    //有的恢复的消息会比现有的消息早，这种消息直接添加到第一条位置上
                    //其它恢复出来的占位置的消息根据时间来确定添加位置
                    foreach (BaseWeChatMsgRecord chatmsg in msglist)
                    {
                        if (IsCancelled)
                            break;
                        // Count means no later message was found, so the message goes to the end.
                        int insertposition = thread.WeChatMsgItems.Count;
                        //根据时间大小确定数据插入位置
                        for (int i = 0; i < thread.WeChatMsgItems.Count; i++)
                        {
                            // The strict comparison puts a message after existing ones with the
                            // same time. Example: with times 10, 20, 20, 30 and a new time of 20,
                            // i stops at 3, so the message lands ahead of 30.
                            if (chatmsg.modifytime < thread.WeChatMsgItems[i].MsgTime)
                            {
                                // Inserts before the first newer message. Example: times 10,20,30
                                // and a new time of 25 give i=2, so the message goes to position
                                // 2, ahead of 30.
                                insertposition = i;
                                break;
                            }
                        }
                        AndroidWeChatMsgItem msgitem = new AndroidWeChatMsgItem(thread, chatmsg);
                        // Inserted recovered messages keep their sender, named from the contacts.
                        msgitem.SenderName = GetContactAlias(chatmsg.sender, true);
                        // Insert shifts later messages down by one, so the next recovered message
                        // is compared against the grown list.
                        thread.WeChatMsgItems.Insert(insertposition, msgitem);
                        // The flag is set only when at least one message is inserted; a cancel
                        // before the first insert leaves it unchanged.
                        thread.IsDeleted = true;
                    }
                    thread.AcceptChanges();
                }
            }
            catch (Exception ex)
            {
                // A failure here drops only this chat, and LoadDeletedChat goes on with the next
                // one.
                Loger.WriteLine("AddDeletedThread failed: " + ex.Message, LogerLevel.Error);
            }
        }

        /// <summary>
        /// A linear, case-insensitive search by chat id. An empty id, a null owner or an exception
        /// while enumerating gives null.
        /// </summary>
        private IWeChatThread FindThread(string chatid)
        {
            try
            {
                if (!string.IsNullOrEmpty(chatid) && this.owner != null)
                {
                    foreach (IWeChatThread thread in owner)
                    {
                        if (thread.ChatId.Equals(chatid, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return thread;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("FindThread failed: " + ex.Message, LogerLevel.Error);
            }
            return null;
        }

        /// <summary>
        /// An empty result means no name: contacts are null, the username is empty or unknown, or
        /// it is a chat room id while ismsg is set.
        /// </summary>
        private string GetContactAlias(string username, bool ismsg)
        {
            if (this.owner.Owner.Contacts != null && !string.IsNullOrEmpty(username))
            {
                //公共帐号和群组id也会出现在发送列表里，但是我们无法过去它们的名称
                if (ismsg && username.EndsWith("@chatroom"))
                    return string.Empty;
                AndroidWeChatContactItem item = this.owner.Owner.Contacts.Find(username);
                if (item != null)
                {
                    return item.Alias;
                }
            }
            return string.Empty;
        }
        #endregion
    }

}
