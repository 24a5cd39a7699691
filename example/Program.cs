/*
 * Loads WeChat data either from an iOS backup folder or from three Android paths, then prints what
 * was loaded. Control passes through one AppDataManager: ParseBackup reads the device info,
 * LoadData returns a task, and WaitDone blocks until that task ends. After that, the manager's
 * WeChatManager is read for the account, contacts, threads, messages and attachments. The exit
 * code is 1 for missing arguments or when LoadData returns no task, and 0 otherwise.
 */
using System;
using ZALRELIN.AppData.Device;
using ZALRELIN.AppData.IOS;

namespace Example
{
    /// <summary>
    /// example &lt;backup folder&gt; [deleted]
    /// example android &lt;message db&gt; &lt;deleted db&gt; &lt;account path&gt; [deleted]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // With no arguments at all, only the usage text is printed and the program returns 1.
            if (args.Length == 0)
            {
                Console.WriteLine("usage: example <backup folder> [deleted] | example android <message db> <deleted db> <account path> [deleted]");
                return 1;
            }
            AppDataManager manager = new AppDataManager();
            // Passed to LoadData as the completion callback; it prints the outcome's Result,
            // ErrorCode and ErrorText.
            SyncCompletedHandler callback = (sender, e) =>
                Console.WriteLine("Result: {0} {1} {2}", e.Result, e.ErrorCode, e.ErrorText);
            IAsyncTask task;
            if (args[0] == "android")
            {
                // In the Android form, args[1] to args[3] are the message db, the deleted db and
                // the account path. The flag is on only when a fifth argument equals "deleted"
                // exactly, so "Deleted" leaves it off.
                bool deleted = args.Length > 4 && args[4] == "deleted";
                task = manager.LoadData(args[1], args[2], args[3], callback, null, deleted);
            }
            else
            {
                // A null result is reported but does not stop the load, which then goes ahead with
                // a null UUID.
                DevInfo info = AppDataManager.ParseBackup(args[0]);
                if (info == null)
                    Console.WriteLine("No Manifest.plist");
                else
                    Console.WriteLine("Device: {0} {1} {2} {3} {4} encrypted={5} {6}", info.DeviceName, info.UUID,
                        info.SerialNumber, info.ProductType, info.ProductVersion, info.IsEncrypted, info.Time);
                // In the backup form, the optional "deleted" flag is the second argument.
                bool deleted = args.Length > 1 && args[1] == "deleted";
                task = manager.LoadData(BackupAppKind.Wechat, args[0], info == null ? null : info.UUID, callback, null, deleted);
            }
            if (task == null)
            {
                Console.WriteLine("Nothing to load");
                return 1;
            }
            // WaitDone's return value is not used, so printing follows whatever state the manager
            // holds after the task ends.
            task.WaitDone();

            IWeChatManager wechat = manager.WeChatManager;
            Console.WriteLine("Account: {0} {1} {2}", wechat.Account.Id, wechat.Account.PhoneNumber, wechat.Account.Name);
            foreach (IWeChatContactItem contact in wechat.Contacts)
                Console.WriteLine("Contact: {0} {1} {2}", contact.UserName, contact.WeChatAccount, contact.Alias);
            foreach (IWeChatThread thread in wechat.Threads)
            {
                Console.WriteLine("Thread: {0} {1} {2}", thread.ChatId, thread.ChatName, thread.ThreadType);
                foreach (IWeChatMsgItem msg in thread.WeChatMsgItems)
                {
                    // Each message line shows the time, sender id, sender name, text and bracketed
                    // attachment type. It adds " deleted" for recovered items and the runtime type
                    // name of Rawdata when present.
                    Console.WriteLine("  {0} {1} {2}: {3} [{4}]{5}{6}", msg.MsgTime, msg.Sender, msg.SenderName, msg.Msg,
                        msg.AttachmentType, msg.IsDeleted ? " deleted" : "",
                        msg.Rawdata == null ? "" : " " + msg.Rawdata.GetType().Name);
                    foreach (IWeChatAttachment attachment in msg.WeChatAttachments)
                        Console.WriteLine("    {0} {1}", attachment.Path, attachment.Extension);
                }
            }
            Console.WriteLine("MsgTotalCount: {0}", wechat.MsgTotalCount);
            return 0;
        }
    }
}
