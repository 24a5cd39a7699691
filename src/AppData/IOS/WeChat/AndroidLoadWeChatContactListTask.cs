/*
 * Fills an Android WeChat contact list from the owner's message database, as an asynchronous task.
 * The constructor marks the list Loading unless it is already Loaded and no reload is forced.
 * OnWork then skips a loaded list; otherwise it clears the list, turns each contact record into an
 * item, and sets the final state to Loaded or Error.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using ZALRELIN.AppData.Device;
using ZALRELIN.AppData.Device.Base;
using ZALRELIN.AppData.Device.IOS;
using ZALRELIN.AppData.Common;

namespace ZALRELIN.AppData.IOS.WeChat
{
    sealed class AndroidLoadWeChatContactListTask : AsyncTask
    {
        #region Variables
        /// <summary>
        /// The list being filled. Its Owner supplies the database path and becomes each item's
        /// owner.
        /// </summary>
        private AndroidWeChatContactItemList owner;
        private bool forceReload;
        #endregion

        #region Constructors
        public AndroidLoadWeChatContactListTask(AndroidWeChatContactItemList owner, bool forceReload, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            this.forceReload = forceReload;
            // A loaded list keeps its state unless a reload is forced, so OnWork can skip it.
            if (forceReload || owner.SyncState != SyncState.Loaded)
                owner.SyncState = SyncState.Loading;
        }
        #endregion

        #region Methods

        protected override bool OnWork(object workUserState)
        {
            bool isSuccess = false;
            if (owner.SyncState == SyncState.Loaded)
                return true;
            // Clearing first means a reload replaces the items rather than appending duplicates.
            owner.ListClear();
            // A cancel before this point skips the read, and the list ends in the Error state.
            if (System.IO.File.Exists(owner.Owner.MessagePath) && !IsCancelled)
            {
                Loger.WriteLine("Start LoadWeChatContact", LogerLevel.All);
                isSuccess = LoadWeChatContact(owner.Owner.MessagePath);
            }
            else
            {
                Loger.WriteLine("Can not find WeChatContact db", LogerLevel.All);
            }
            if (isSuccess)
                owner.SyncState = SyncState.Loaded;
            else
                owner.SyncState = SyncState.Error;
            // base.OnWork runs only when loading succeeded, because && stops at a false isSuccess.
            return isSuccess && base.OnWork(workUserState);
        }

        private bool LoadWeChatContact(string dbPath)
        {
            bool isSuccess = false;

            try
            {
                // Any exception while opening or reading is logged and turns into a false result.
                using (IWeChatContacts weChatContact = WeChatUtils.GetAndroidWeChatContactDB(dbPath))
                {
                    if (weChatContact.Exists)
                    {
                        int totalCount = weChatContact.GetWeChatContactsCount();
                        foreach (BaseWeChatContactRecord contact in weChatContact.GetItems())
                        {
                            if (IsCancelled)
                                break;

                            AndroidWeChatContactItem contactItem = new AndroidWeChatContactItem(this.owner.Owner, contact);

                            owner.ListAdd(contactItem);
                            contactItem.AcceptChanges();
                        }
                        // Reached only when the database reports that it exists; otherwise the
                        // result stays false.
                        isSuccess = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("LoadWeChatContact failed: " + ex, LogerLevel.Error);
                isSuccess = false;
            }
            return isSuccess;
        }
        #endregion
    }
}
