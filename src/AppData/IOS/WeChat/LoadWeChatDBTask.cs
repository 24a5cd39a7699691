/*
 * Finds where the current account's databases and head image sit in a local backup and keeps those
 * paths for the other loaders. GetCurrentWeChatId reads the account id, phone number and name from
 * an archived property list. ReloadDBFile hashes the id into an account directory and maps each
 * file's path inside the app's domain to a local file. OnWork runs this resolution and succeeds
 * only if the session database exists and is at least 1024 bytes long.
 */
using System;
using System.IO;
using System.Text;

using ZALRELIN.AppData.Common;
using ZALRELIN.AppData.Serialization;
using ZALRELIN.Data.WeChat;
using ZALRELIN.AppData.Device;
using ZALRELIN.AppData.Device.IOS;
using ZALRELIN.AppData.Device.Base;

namespace ZALRELIN.AppData.IOS.WeChat
{
	internal class LoadWeChatDBTask : AsyncTask
	{
        private WeChatManager owner;
        private string wechatRootPath;
        private string wechatthreaddbPath;
        private string wechatmsgdbpath;
        private string wechatcontactpath;
        private string wechatftsmsgpath;
        private bool forceReload;
        private string accountimagepath;
        /// <summary>
        /// ReloadDBFile replaces this with the directory computed from the account id, and also
        /// stores that directory on the manager.
        /// </summary>
        private string accountdir;

        public LoadWeChatDBTask(WeChatManager owner, bool forceReload, string accdir,SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            this.forceReload = forceReload;
            this.accountdir = accdir;
        }

        protected override bool OnWork(object workUserState)
        {
            bool bResult = false;

            // The paths are resolved when forced or not resolved yet. Without an account or a
            // session database in the backup the work fails.
            if (this.forceReload || string.IsNullOrEmpty(wechatthreaddbPath))
            {
                // Every caller here builds a new task for each run, so the session path is still
                // empty and resolution happens every time.
                StepCount = 1;
                if (this.ReloadDBFile() && !string.IsNullOrEmpty(wechatthreaddbPath))
                {
                    FileInfo f = new System.IO.FileInfo(wechatthreaddbPath);
                    FileInfo fMsg = new FileInfo(wechatmsgdbpath);
                    // For example, a session database of 800 bytes fails the size test, while one
                    // of 4096 bytes passes.
                    bResult = !((!f.Exists) || (f.Length < 1024));
                }
            }
            else
            {
                bResult = true;
            }
            return bResult;
        }

        private bool ReloadDBFile()
        {            
            bool bResult = false;
            WeChatAccount accountInfo = GetCurrentWeChatId();
            // The account is stored on the manager before the id is checked, so an empty id is
            // stored as well.
            owner.SetWeChatAccount(accountInfo.Id, accountInfo.PhoneNumber, accountInfo.Name);
            string accountid = accountInfo.Id;
            if (!string.IsNullOrEmpty(accountid))
            {
                bResult = true;
                wechatRootPath = owner.BackupPath;
                // The directory name comes from HashHelper.ComputeMD5 over the id's UTF-8 bytes;
                // GetCurrentWeChatId uses the same computation to recognise the id.
                accountdir = HashHelper.ComputeMD5(accountid, Encoding.UTF8, false);
                this.owner.AccountDir = accountdir;

                // Each file takes two steps: its path inside the app's domain becomes a backup
                // file name, which GetLocalPath turns into a file under BackupPath.
                string backupDBPath = string.Format("Documents/{0}/DB/MM.sqlite", accountdir);
                string sqliteNameMsg = BackupHelper.GetBackupFileName("AppDomain-com.tencent.xin", backupDBPath);
                wechatmsgdbpath = BackupHelper.GetLocalPath(owner.BackupPath, sqliteNameMsg);

                string backupContactdbPath = string.Format("Documents/{0}/DB/WCDB_Contact.sqlite", accountdir);
                string sqliteNameContact = BackupHelper.GetBackupFileName("AppDomain-com.tencent.xin", backupContactdbPath);
                wechatcontactpath = BackupHelper.GetLocalPath(owner.BackupPath, sqliteNameContact);

                string backupthreaddbPath = string.Format("Documents/{0}/session/session.db", accountdir);
                string sqliteName = BackupHelper.GetBackupFileName("AppDomain-com.tencent.xin", backupthreaddbPath);
                wechatthreaddbPath = BackupHelper.GetLocalPath(owner.BackupPath, sqliteName);

                string backupftsmsgpath = string.Format("Documents/{0}/fts/fts_message.db", accountdir);
                string backupftsmsgpathName = BackupHelper.GetBackupFileName("AppDomain-com.tencent.xin", backupftsmsgpath);
                wechatftsmsgpath = BackupHelper.GetLocalPath(owner.BackupPath, backupftsmsgpathName);//fts_message

                // The {0} appears twice, so for a directory named abc the path is
                // share/abc/session/headImg/abc.pic; this file is looked up in a different domain
                // from the databases.
                string backuppathimg = string.Format("share/{0}/session/headImg/{0}.pic", accountdir);
                string backuppathimgName = BackupHelper.GetBackupFileName("AppDomainGroup-group.com.tencent.xin", backuppathimg);
                accountimagepath = BackupHelper.GetLocalPath(owner.BackupPath, backuppathimgName);
                this.owner.Account.HeadImage = accountimagepath;
            }
            return bResult;
        }

        private WeChatAccount GetCurrentWeChatId()
        {
            WeChatAccount account = new WeChatAccount();
            const string accountInfoFileID = "4cdbfaba117c3a12ae120d4cb37b969f50299c56";
            string ownerName = string.Empty;

            //get wechat user id
            string localPath = BackupHelper.GetLocalPath(owner.BackupPath, accountInfoFileID);
            // If the account file is missing, the account comes back with none of its fields
            // filled.
            if (File.Exists(localPath))
            {
                NSArray objects = NSPropertyList.FromFile(localPath).ContentDict.TryGetArray("$objects");
                if (objects != null)
                {
                    foreach (object o in objects)
                    {
                        // Only string entries of the archived $objects array are considered;
                        // ownerName is used here only for its string type.
                        if (o.GetType() == ownerName.GetType())
                        {
                            string dir = HashHelper.ComputeMD5(o as string, Encoding.UTF8, false);
                            string backupDBPath = string.Format("Documents/{0}/DB/MM.sqlite", dir);
                            string sqliteName = BackupHelper.GetBackupFileName("AppDomain-com.tencent.xin", backupDBPath);
                            string filename = BackupHelper.GetLocalPath(owner.BackupPath, sqliteName);

                            // Fields are filled by position. The first string whose hashed
                            // directory holds MM.sqlite becomes the id, the next string the phone
                            // number, and the next one not containing UICTContent the name. For
                            // entries x, u1, p1, n1 where only u1 has a database, x is skipped and
                            // u1, p1 and n1 fill id, phone and name.
                            if (File.Exists(filename) && string.IsNullOrEmpty(account.Id)) { account.Id = ownerName = o as string; }
                            else if (!string.IsNullOrEmpty(account.Id) && string.IsNullOrEmpty(account.PhoneNumber)) { account.PhoneNumber =  o as string; }
                            else if (!string.IsNullOrEmpty(account.Id) && !string.IsNullOrEmpty(account.PhoneNumber) && string.IsNullOrEmpty(account.Name))
                            {
                                string name = o as string;
                                if (!name.Contains("UICTContent")) { account.Name = name; }
                            }
                        }


                        if (!string.IsNullOrEmpty(account.Id) && !string.IsNullOrEmpty(account.PhoneNumber) && !string.IsNullOrEmpty(account.Name)) { break; }
                    }
                }
            }

            return account;
        }

        /// <summary>
        /// Deletes the directory and everything under it when it exists; any error is swallowed.
        /// </summary>
        private void ClearFolder(string tempDir)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(tempDir);
                if (di.Exists) {di.Delete(true); }
            }
            catch (Exception){}
        }

        #region property implement

        /// <summary>
        /// These paths stay null until ReloadDBFile has run with a non-empty account id.
        /// </summary>
        public string WeChatFtsMessagePath { get { return this.wechatftsmsgpath; } }
        public string WeChatThreadDBPath { get { return this.wechatthreaddbPath; } }
        
        public string WeChatContactPath { get { return this.wechatcontactpath; } }

        public string WeChatMsgDBPath { get { return this.wechatmsgdbpath; } }

        public string WeChatRootPath { get { return this.wechatRootPath; } }

        public string AccountHeadImage { get { return this.accountimagepath; } }

        #endregion
    }
}
