/*
 * Loads all chat threads of the current account into a thread list, with their messages and
 * attachments, and can then merge in recovered deleted chats. After a LoadWeChatDBTask has
 * resolved the paths, LoadWeChat reads each chat record into a WeChatThread. It decodes each
 * message's XML body through ReadMessageData and points attachment paths into the backup. When
 * bLoadDeleted is set, a LoadWeChatDeleteListTask is run and waited on once the normal threads are
 * in place. The list is set to Loading at construction and to Loaded or Error at the end.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using ZALRELIN.AppData.Common;
using ZALRELIN.AppData.Device;
using ZALRELIN.AppData.Device.IOS;
using ZALRELIN.AppData.Serialization;
using ZALRELIN.Data.WeChat;
using DeviceBase = ZALRELIN.AppData.Device.Base;

namespace ZALRELIN.AppData.IOS.WeChat
{
    internal sealed class LoadWeChatThreadListTask : AsyncTask
    {
        private WeChatThreadList owner;
        private bool forceReload;
        private bool bLoadDeleted;
        public LoadWeChatThreadListTask(WeChatThreadList owner, bool forceReload
            , SyncCompletedHandler completed, object userState, bool bLoadDeleted = false)
            : base(completed, userState)
        {
            this.owner = owner;
            this.forceReload = forceReload;
            this.owner.SyncState = SyncState.Loading;
            this.bLoadDeleted = bLoadDeleted;
        }

        protected override bool OnWork(object workUserState)
        {
            bool bResult = false;
            
            // A list already marked Loaded is returned as it is and counts as success.
            if (this.owner.SyncState == SyncState.Loaded) { return true; }
            
            this.owner.ListClear();
            LoadWeChatDBTask loadDBTask = new LoadWeChatDBTask(owner.Owner, forceReload, this.owner.Owner.AccountDir, null, null);

            if (ExecuteTask(loadDBTask))
            {
                bResult = this.LoadWeChat(loadDBTask.WeChatMsgDBPath, loadDBTask.WeChatThreadDBPath, loadDBTask.WeChatContactPath, loadDBTask.AccountHeadImage, this.owner.Owner.AccountDir);
                // Deleted chats are merged only after the normal threads are loaded, so FindThread
                // can match them to existing threads; this also runs when LoadWeChat returned
                // false.
                if ((bLoadDeleted)&&(!IsCancelled))
                {
                    LoadWeChatDeleteListTask loadDeletedThreadList
                        = new LoadWeChatDeleteListTask(this.owner, forceReload, null, null);
                    loadDeletedThreadList.Start();
                    // Waiting makes the merge finish before the state below is set, which also
                    // overrides the Loading that the deleted task's constructor wrote.
                    loadDeletedThreadList.WaitDone();
                }
            }
            
            if (bResult)
            {
                this.owner.SyncState = SyncState.Loaded;
            }
            else
            {
                this.owner.SyncState = SyncState.Error;
            }
            // Only the result of LoadWeChat decides the state; the deleted merge does not affect
            // it.
            return (bResult) && (base.OnWork(workUserState));
        }

        private bool LoadWeChat(string wechatmsgDBPath, string wechatchatDBPath, string contactdbpath, string ownerimage, string accdir)
        {
            bool result = false;

            using (DeviceBase.IWeChatMessage iwechat = WeChatUtils.GetWeChatDB(wechatmsgDBPath, wechatchatDBPath, contactdbpath, accdir, false))
            {
                if (iwechat.Exists)
                {
                    int total = iwechat.GetWeChatMsgTotalCount();
                    
                    StatItem statItem = this.owner.StatItem;
                    // The count is set from the database's total before any thread is read.
                    statItem.Count = total;
                    statItem.IsDirtied = false;

                    IList<DeviceBase.BaseWeChatChatRecord> records = iwechat.GetItems();

                    foreach (DeviceBase.BaseWeChatChatRecord record in records)
                    {
                        // On cancellation, the current thread is still added with the messages
                        // read so far, and the outer loop stops at its next check.
                        if (IsCancelled) { break; }

                        WeChatThread thread = new WeChatThread(owner.Owner, record);
                        List<DeviceBase.BaseWeChatMsgRecord> msglist = record.msglist;
                        foreach (DeviceBase.BaseWeChatMsgRecord msgRecord in msglist)
                        {
                            if (IsCancelled) { break; }

                            WeChatMsgItem msgItem = new WeChatMsgItem(thread, msgRecord);
                            ReadMessageData(msgItem);

                            // A message with no sender and no head image gets the account head
                            // image path as a one-element array; nothing is set when that path is
                            // empty.
                            if (!string.IsNullOrEmpty(ownerimage)
                                && string.IsNullOrEmpty(msgItem.Sender) && (msgItem.SenderHeadImage == null))
                                msgItem.SenderHeadImage = new string[] { ownerimage};

                            if (msgRecord.attachmentRecord != null)
                            {
                                WeChatAttachment attachment = new WeChatAttachment(msgItem, msgRecord.attachmentRecord);
                                // Each path is mapped only when the record has one; otherwise
                                // LocalPath or Thumbpath is left as the constructor set it.
                                if (!string.IsNullOrEmpty(msgRecord.attachmentRecord.devfilepath))
                                {
                                    attachment.LocalPath = BackupHelper.GetLocalPath(owner.Owner.BackupPath, BackupHelper.GetBackupFileName("AppDomain-com.tencent.xin", msgRecord.attachmentRecord.devfilepath));
                                }
                                if (!string.IsNullOrEmpty(msgRecord.attachmentRecord.devthumbpath))
                                {
                                    attachment.Thumbpath = BackupHelper.GetLocalPath(owner.Owner.BackupPath, BackupHelper.GetBackupFileName("AppDomain-com.tencent.xin", msgRecord.attachmentRecord.devthumbpath));
                                }

                                // A message gets at most one attachment here, taken from its
                                // record's attachmentRecord.
                                msgItem.WeChatAttachments.ListAdd(attachment);
                                attachment.AcceptChanges();
                            }

                            thread.WeChatMsgItems.ListAdd(msgItem);
                            msgItem.AcceptChanges();
                        }
                        this.owner.ListAdd(thread);
                        thread.AcceptChanges();
                        // Messages are added before the thread, and the thread's message list is
                        // marked Loaded after the thread is in the owner list.
                        thread.WeChatMsgItems.SyncState = SyncState.Loaded;
                    }
                    result = true;
                }
            }
            
            return result;
            
        }

        private void ReadMessageData(WeChatMsgItem wechatMsgItem)
        {
            SimpleXmlSerializer serializer = new SimpleXmlSerializer();
            XmlElement xmlData = LoadMsgData(wechatMsgItem.Msg);

            Type t = null;
            // Video and VideoMsg both decode to VideoMessage, and Location and RealtimeLocation
            // both decode to LocationMessage; any other type leaves t null and Rawdata unset.
            switch (wechatMsgItem.AttachmentType)
            {
                case WeChatAttachmentType.Image:
                    t = typeof(ZALRELIN.Data.WeChat.ImageMessage);
                    break;
                case WeChatAttachmentType.Audio:
                    t = typeof(ZALRELIN.Data.WeChat.Audio);
                    break;
                case WeChatAttachmentType.Video:
                    t = typeof(ZALRELIN.Data.WeChat.VideoMessage);
                    break;
                case WeChatAttachmentType.Gif:
                    t = typeof(ZALRELIN.Data.WeChat.GifMessage);
                    break;
                case WeChatAttachmentType.ContactCard:
                    t = typeof(ZALRELIN.Data.WeChat.ContactCardMessage);
                    break;
                case WeChatAttachmentType.Location:
                case WeChatAttachmentType.RealtimeLocation:
                    t = typeof(ZALRELIN.Data.WeChat.LocationMessage);
                    break;
                case WeChatAttachmentType.File:
                    t = typeof(ZALRELIN.Data.WeChat.FileInfoMessage);
                    break;
                case WeChatAttachmentType.RedPack:
                    t = typeof(ZALRELIN.Data.WeChat.RedPackMessage);
                    break;
                case WeChatAttachmentType.Notice:
                    t = typeof(ZALRELIN.Data.WeChat.NoticeMessage);
                    break;
                case WeChatAttachmentType.VideoMsg:
                    t = typeof(ZALRELIN.Data.WeChat.VideoMessage);
                    break;
                case WeChatAttachmentType.AudioMsg:
                    t = typeof(ZALRELIN.Data.WeChat.AudioMessage);
                    break;
                case WeChatAttachmentType.ForwardVideo:
                    t = typeof(ZALRELIN.Data.WeChat.ForwardVideoMessage);
                    break;
                case WeChatAttachmentType.ForwardPublicNews:
                    t = typeof(ZALRELIN.Data.WeChat.ForwardPublicNewsMessage);
                    break;
                case WeChatAttachmentType.TransferMoney:
                    t = typeof(ZALRELIN.Data.WeChat.TransferMoneyMessage);
                    break;
                default:
                    break;
            }

            // Rawdata is set only when the body parsed as XML and the type has a mapped class.
            if ((xmlData != null) && (t != null))
            {
                wechatMsgItem.Rawdata = (ZALRELIN.AppData.Device.DataRecord)serializer.Deserialize(xmlData, t);
            }
        }

        private XmlElement LoadMsgData(string msg)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, the parser does not fetch external DTDs or entities that the
                // message names.
                xmlDoc.XmlResolver = null;
                // Trim removes leading whitespace, which would make LoadXml reject a body that
                // starts with an XML declaration.
                xmlDoc.LoadXml(msg.Trim());
                return xmlDoc.DocumentElement;

            }
            catch (Exception ) {}
            // A body that is not XML, or a null msg whose Trim throws, ends up here as null,
            // leaving that message without Rawdata.
            return null;
        }
    }
}
