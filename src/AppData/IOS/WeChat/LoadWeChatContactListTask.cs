/*
 * Loads the current account's contact list from the contact database in the backup. OnWork runs a
 * LoadWeChatDBTask to find the database path. LoadWeChatContact then reads each record into a
 * WeChatContactItem and adds it to the owning list. The list's SyncState is set to Loading when
 * the task is built and to Loaded or Error when it ends. A list already Loaded is returned as it
 * is.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.AppData.Device;
using ZALRELIN.AppData.Device.IOS;
using System.Data.SQLite;
using ZALRELIN.AppData.Common;
using ZALRELIN.AppData.Serialization;
using ZALRELIN.AppData.Device.Base;

namespace ZALRELIN.AppData.IOS.WeChat
{
    internal sealed class LoadWeChatContactListTask : AsyncTask
    {
        private WeChatContactItemList owner;
        private bool forceReload;
        public LoadWeChatContactListTask(WeChatContactItemList owner, bool forceReload, SyncCompletedHandler completed, object userState)
             : base(completed, userState)
        {
            this.owner = owner;
            this.forceReload = forceReload;
            this.owner.SyncState = SyncState.Loading;
        }

        protected override bool OnWork(object workUserState)
        {
            bool bResult = false;


            if (this.owner.SyncState == SyncState.Loaded) { return true; }


            this.owner.ListClear();
            LoadWeChatDBTask loadDBTask = new LoadWeChatDBTask(owner.Owner, forceReload, this.owner.Owner.AccountDir, null, null);

            // Cancellation after the DB task also skips loading and falls into the else branch,
            // leaving bResult false.
            if (ExecuteTask(loadDBTask) && (!IsCancelled))
            {
                Loger.WriteLine("Start LoadWeChatContact", LogerLevel.All);
                bResult = LoadWeChatContact(loadDBTask.WeChatRootPath, loadDBTask.WeChatContactPath);
            }
            else
            {
                Loger.WriteLine("Can not find WeChatContact db", LogerLevel.All);
            }

            if (bResult)
            {
                this.owner.SyncState = SyncState.Loaded;
            }
            else
            {
                this.owner.SyncState = SyncState.Error;
            }

            // base.OnWork is called only when the contacts were read.
            return (bResult) && (base.OnWork(workUserState));

        }

        /// <summary>
        /// load wechat contact
        /// </summary>
        /// <param name="wechatRootPath">root path of the wechat data</param>
        /// <param name="wechatcontactDBPath">local path of the contact database</param>
        /// <returns>true if the contact database was read</returns>
        private bool LoadWeChatContact(string wechatRootPath, string wechatcontactDBPath)
        {
            bool bResult = false;
            try
            {

                // The second argument is true here, unlike the message database openers in the
                // other loaders, which pass false.
                using (IWeChatContacts iWeChatContact = WeChatUtils.GetWeChatContactDB(wechatcontactDBPath, true))
                {
                    if (iWeChatContact.Exists)
                    {
                        int total = iWeChatContact.GetWeChatContactsCount();

                        IList<BaseWeChatContactRecord> Recordslist = iWeChatContact.GetItems();

                        foreach (var record in Recordslist)
                        {
                            // Cancellation stops adding contacts; the ones already added stay in
                            // the list.
                            if (IsCancelled) { break; }
                            WeChatContactItem person = new WeChatContactItem(owner.Owner, record);
                            owner.ListAdd(person);
                            person.AcceptChanges();
                        }
                        bResult = true;
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Any exception while opening or reading the database is logged and becomes a
                // false result, so the list ends up Error.
                Loger.WriteLine("LoadWeChatContact failed: " + ex, LogerLevel.Error);
                bResult = false;
            }

            return bResult;
        }
    }
}
