/*
 * Counts the messages in the current account's message database and stores the total in the thread
 * list's StatItem, without loading any threads. It resolves paths with a LoadWeChatDBTask and then
 * opens the message database. Unlike the list loaders, it leaves SyncState untouched and returns
 * its result without calling base.OnWork.
 */
using ZALRELIN.AppData.Common;
using ZALRELIN.AppData.Device.Base;
using ZALRELIN.AppData.Device.IOS;
using ZALRELIN.Data.WeChat;
using ZALRELIN.AppData.Serialization;
using ZALRELIN.AppData.Device;

namespace ZALRELIN.AppData.IOS.WeChat
{
    internal sealed class LoadWeChatStatTask : AsyncTask
    {
        private WeChatThreadList owner;
        private bool forceReload;
        public LoadWeChatStatTask(WeChatThreadList owner, bool forceReload,SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            this.forceReload = forceReload;
        }

        protected override bool OnWork(object workUserState)
        {
            bool bResult = false;
            LoadWeChatDBTask loadDBTask = new LoadWeChatDBTask(owner.Owner, forceReload, this.owner.Owner.AccountDir, null, null);

            if (ExecuteTask(loadDBTask))
            {
                // The account directory is read after the DB task has run, so it is the value
                // ReloadDBFile stored.
                bResult = LoadWeChatCount(loadDBTask.WeChatRootPath, loadDBTask.WeChatMsgDBPath, loadDBTask.WeChatThreadDBPath, loadDBTask.WeChatContactPath, this.owner.Owner.AccountDir);
            }

            return bResult;
        }

        private bool LoadWeChatCount(string wechatRootPath, string wechatmsgDBPath, string wechatchatDBPath, string wechatcontactPath, string accountdir)
        {
            bool result = false;


            using (IWeChatMessage iwechat = WeChatUtils.GetWeChatDB(wechatmsgDBPath, wechatchatDBPath, wechatcontactPath, accountdir, false))
            {
                if (iwechat.Exists)
                {
                    int total = iwechat.GetWeChatMsgTotalCount();

                    StatItem statItem = this.owner.StatItem;
                    // The count is replaced here, whereas the deleted-message loader adds its own
                    // total to the same count.
                    statItem.Count = total;
                    statItem.IsDirtied = false;
                    result = true;
                }
            }

            return result;
            
        }

        
    }
}
