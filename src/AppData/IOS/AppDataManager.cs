/*
 * Starts loading WeChat data either from an iOS backup folder or from Android database files, and
 * keeps one manager in a field that the WeChatManager property exposes. Each LoadData overload
 * checks that its input exists, picks or builds a manager, and returns the asynchronous task from
 * that manager's Load, or null when nothing could start. ParseBackup is separate and static: it
 * reads device details from a backup's Manifest.plist into a DevInfo.
 */
using System;
using System.IO;

using System.Windows.Forms;

using ZALRELIN.AppData.Device;
using ZALRELIN.AppData.Device.IOS;
using ZALRELIN.AppData.Serialization;

namespace ZALRELIN.AppData.IOS
{
    public class AppDataManager
    {
        /// <summary>
        /// Holds the last manager created by either overload. A failed LoadData replaces nothing,
        /// so the field still holds the previous manager afterwards.
        /// </summary>
        private IWeChatManager wechatmanager;

        /// <summary>
        /// Returns null when the backup folder is missing or the kind is not Wechat. The iOS
        /// manager is reused only for the same backup path and uuid.
        /// </summary>
        public IAsyncTask LoadData(BackupAppKind appKind, string backupPathWithUUID, string uuid,
                                    SyncCompletedHandler callback, object userState, bool loadDeleted = false)
        {
            Loger.WriteLine("Start LoadData", LogerLevel.Error);

            if (Directory.Exists(backupPathWithUUID))
            {
                if (appKind == BackupAppKind.Wechat)
                {
                    // The cast gives null when the stored manager is the Android kind, which
                    // forces a new iOS manager.
                    WeChatManager iosmanager = wechatmanager as WeChatManager;
                    if (iosmanager == null || iosmanager.BackupPath != backupPathWithUUID || iosmanager.UUID != uuid)
                    {
                        wechatmanager = new WeChatManager(backupPathWithUUID, uuid);
                    }
                    return wechatmanager.Load(callback, userState, loadDeleted);
                }
            }
            else
            {
                Loger.WriteLine(backupPathWithUUID + "  path is empty ", LogerLevel.Error);
            }
            return null;
        }
        /// <summary>
        /// Returns null when Manifest.plist is missing. Otherwise each key that is found fills its
        /// field, and absent keys leave the defaults.
        /// </summary>
        public static DevInfo ParseBackup(string backuppath)
        {
            string manifestplistpath = Path.Combine(backuppath, "Manifest.plist");
            if (File.Exists(manifestplistpath))
            {
                DevInfo devinfo = new DevInfo();
                NSPropertyList plist = NSPropertyList.FromFile(manifestplistpath);
                if (plist.ContentDict.ContainsKey("IsEncrypted"))
                    devinfo.IsEncrypted = plist.ContentDict.TryGetValue<bool>("IsEncrypted", false);
                if (plist.ContentDict.ContainsKey("Date"))
                {
                    DateTime dtime = plist.ContentDict.TryGetValue<DateTime>("Date", DateTime.MinValue);
                    // The date becomes text in the current culture's default format.
                    devinfo.Time = dtime.ToString();
                }
                if (plist.ContentDict.ContainsKey("Lockdown"))
                {
                    // Device identity fields sit in the nested Lockdown dictionary, not at the top
                    // level.
                    NSDictionary nsdict = plist.ContentDict["Lockdown"] as NSDictionary;
                    if (nsdict.ContainsKey("UniqueDeviceID"))
                        devinfo.UUID = nsdict.TryGetString("UniqueDeviceID");
                    if (nsdict.ContainsKey("SerialNumber"))
                        devinfo.SerialNumber = nsdict.TryGetString("SerialNumber");
                    if (nsdict.ContainsKey("ProductVersion"))
                        devinfo.ProductVersion = nsdict.TryGetString("ProductVersion");
                    if (nsdict.ContainsKey("ProductType"))
                        devinfo.ProductType = nsdict.TryGetString("ProductType");
                    if (nsdict.ContainsKey("DeviceName"))
                        devinfo.DeviceName = nsdict.TryGetString("DeviceName");
                }
                return devinfo;
            }
            return null;
        }

        public IAsyncTask LoadData(string messagePath, string deleteMessagePath, string accountPath,
                                    SyncCompletedHandler callback, object userState, bool loadDeleted = false)
        {
            Loger.WriteLine("Start LoadData", LogerLevel.Error);

            // Only the message database must exist. The deleted-message and account paths are
            // passed on unchecked.
            if (File.Exists(messagePath))
            {
                // Unlike the iOS overload, this always builds a fresh manager, even for the same
                // paths.
                wechatmanager = new AndroidWeChatManager(messagePath, deleteMessagePath, accountPath);
                return wechatmanager.Load(callback, userState, loadDeleted);
            }
            else
            {
                Loger.WriteLine("  path is empty ", LogerLevel.Error);
            }
            return null;
        }

        public IWeChatManager WeChatManager
        {
            get { return this.wechatmanager; }
        }
    }
}
