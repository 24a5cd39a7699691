/*
 * Fills a message's attachment list from the backed-up message database. The task first runs a
 * LoadWeChatDBTask to resolve the database paths. It then opens the message database and turns
 * each attachment record into a WeChatAttachment whose file and thumbnail paths point into the
 * local backup. The owning list's SyncState is set to Loading at construction and to Loaded or
 * Error when the work ends, so readers of the list can tell whether it is complete.
 */
using System.Collections.Generic;

using ZALRELIN.AppData.Common;
using ZALRELIN.AppData.Device;
using ZALRELIN.AppData.Device.IOS;
using DeviceBase = ZALRELIN.AppData.Device.Base;

namespace ZALRELIN.AppData.IOS.WeChat
{
    internal sealed class LoadWeChatAttachmentListTask : AsyncTask
    {
        private WeChatAttachmentList owner;
        private bool forceReload;
        public LoadWeChatAttachmentListTask(WeChatAttachmentList owner,bool forceReload, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            this.forceReload = forceReload;
            this.owner.SyncState =SyncState.Loading;
        }

        protected override bool OnWork(object workUserState)
        {
          
            bool bResult = false;
            WeChatManager iosmanager = this.owner.MsgItem.Thread.Owner;
            // A list already marked Loaded is kept as it is and counts as success.
            if (this.owner.SyncState == SyncState.Loaded) { return true; }

            this.owner.ListClear();

            LoadWeChatDBTask loadDBTask = new LoadWeChatDBTask(iosmanager, this.forceReload, iosmanager.AccountDir, null, null);

            if (base.ExecuteTask(loadDBTask))
            {
                // iosmanager.AccountDir is read here, after the DB task has run, so it is the
                // value that ReloadDBFile may have just stored on the manager.
                bResult = LoadWeChatAttachments(loadDBTask.WeChatRootPath, loadDBTask.WeChatMsgDBPath, loadDBTask.WeChatThreadDBPath, loadDBTask.WeChatContactPath, loadDBTask.AccountHeadImage, iosmanager.AccountDir);
            }

            if (bResult)
            {
                this.owner.SyncState = SyncState.Loaded;
            }
            else
            {
                this.owner.SyncState = SyncState.Error;
            }

            // base.OnWork runs only when loading succeeded, because && stops at a false result.
            return (bResult && base.OnWork(workUserState));
        }

        private bool LoadWeChatAttachments(string wechatRootPath, string wechatmsgDBPath, string wechatchatDBPath, string contactdbpath, string ownerimage, string accdir)
        {
            bool result = false;
            

            using (DeviceBase.IWeChatMessage iwechat = WeChatUtils.GetWeChatDB(wechatmsgDBPath, wechatchatDBPath, contactdbpath, accdir, false))
            {
                // A missing database leaves result false, which marks the list Error.
                if (iwechat.Exists)
                {
                    IList<DeviceBase.BaseWeChatAttachmentRecord> attachmentRecords = iwechat.GetAttachments();
                    foreach (DeviceBase.BaseWeChatAttachmentRecord attachmentRecord in attachmentRecords)
                    {
                        WeChatAttachment attachment = new WeChatAttachment(owner.MsgItem, attachmentRecord);
                        // These paths are found under the backup root through GetLocalPath, as the
                        // thread loader does.
                        attachment.LocalPath = BackupHelper.GetLocalPath(wechatRootPath, BackupHelper.GetBackupFileName("AppDomain-com.tencent.xin", attachmentRecord.devfilepath));
                        attachment.Thumbpath = BackupHelper.GetLocalPath(wechatRootPath, BackupHelper.GetBackupFileName("AppDomain-com.tencent.xin", attachmentRecord.devthumbpath));

                        owner.ListAdd(attachment);
                        // Each attachment is added first and then has AcceptChanges called, the
                        // same add-then-accept order the other loaders use.
                        attachment.AcceptChanges();
                    }

                    result = true;
                }
            }
            
            return result;
        }
    }
}
